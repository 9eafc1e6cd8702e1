/*
 * Shared enumerations for the server connection type, app language, server version and the kinds
 * of warehouse document. None sets explicit values, so each member's number is its position,
 * starting at 0.
 */
namespace Warehouse.Models
{
    public enum RemoteServerTypeId
    {
        NAV,
        BC,
        DEMO,
        Online,
        OnPremise,
        // Stored by older versions or when nothing is stored; AppSettings reads them as OnPremise.
        NOPREF,
        /// <summary>
        /// Aliases NOPREF, so Default and NOPREF share the value 5; a stored 5 comes back as
        /// NOPREF/Default, never as a separate member.
        /// </summary>
        Default = NOPREF
    }

    public enum LanguageId
    {
        Default,
        English,
        Spanish,
        Catalan,
        French
    }

    public enum NavVersionId
    {
        Nav2013,
        Nav2013R2,
        Nav2015,
        Nav2016,
        Nav2017,
        Nav2018,
        BC,
        BCSaaS,
        BCSandbox
    }

    /// <summary>
    /// Receipt is 0 and InvtMovement is 13; inserting a member shifts the number of every later
    /// member.
    /// </summary>
    public enum WarehouseDocType
    {
        Receipt,
        Shipment,
        PutAway,
        Pick,
        Movement,
        SalesOrder,
        SalesReturn,
        PurchaseOrder,
        PurchaseReturn,
        OutboundTransfer,
        InboundTransfer,
        InvtPutAway,
        InvtPick,
        InvtMovement
    }
}
