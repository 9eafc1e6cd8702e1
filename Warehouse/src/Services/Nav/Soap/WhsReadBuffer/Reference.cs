/*
 * Enumerations for read-buffer requests, with explicit numeric values: activity types, document
 * types and two subtype lists. Their values do not match WarehouseDocType, so converting between
 * them needs a mapping rather than a cast.
 */
namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    /// <summary>
    /// Pick is 2 here but 3 in WarehouseDocType, because WarehouseDocType puts Receipt and Shipment
    /// first.
    /// </summary>
    public enum WHSRBActivityType {
        _blank_ = 0,
        Put_away = 1,
        Pick = 2,
        Movement = 3,
        Invt_Put_away = 4,
        Invt_Pick = 5,
        Invt_Movement = 6,
    }

    /// <summary>
    /// Receipt and Shipment match WarehouseDocType's 0 and 1; all activity kinds share Activity =
    /// 2, and OutboundTransfer is 5 here against 9 there.
    /// </summary>
    public enum WHSRBDocumentType {
        Receipt = 0,
        Shipment = 1,
        Activity = 2,
        SalesHeader = 3,
        PurchaseHeader = 4,
        OutboundTransfer = 5,
        InboundTransfer = 6,
    }

    public enum WHSRBInteligibleSubtype {
        Quote = 0,
        Order = 1,
        Invoice = 2,
        CreditMemo = 3,
        BlanketOrder = 4,
        ReturnOrder = 5,
    }

    /// <summary>
    /// Numbered S0 to S10 with values equal to their suffix, 0 to 10.
    /// </summary>
    public enum WHSRBSubtype {
        S0 = 0,
        S1 = 1,
        S2 = 2,
        S3 = 3,
        S4 = 4,
        S5 = 5,
        S6 = 6,
        S7 = 7,
        S8 = 8,
        S9 = 9,
        S10 = 10,
    }
}
