/*
 * Maps each WarehouseDocType to a localized label from the WarehouseStrings resources, either
 * singular or plural. Both switches list the same eleven members. Any other value, such as an int
 * cast to the enum with no matching member, gives an empty string rather than throwing. The
 * singular form is used, for example, in the print dialog title prefix.
 */
using Warehouse.Resources;

namespace Warehouse.Models
{
    public static class WarehouseDocTypeMethods
    {
        /// <summary>
        /// Gives the plural label, for example Receipt gives WarehouseStrings.Receipts. A doc type
        /// added to the enum must be added here too, or it shows as an empty label.
        /// </summary>
        public static string GetPluralString(this WarehouseDocType value)
        {
            return value switch
            {
                WarehouseDocType.Receipt => WarehouseStrings.Receipts,
                WarehouseDocType.Shipment => WarehouseStrings.Shipments,
                WarehouseDocType.PutAway => WarehouseStrings.PutAways,
                WarehouseDocType.Pick => WarehouseStrings.Picks,
                WarehouseDocType.Movement => WarehouseStrings.Movements,
                WarehouseDocType.SalesOrder => WarehouseStrings.SalesOrders,
                WarehouseDocType.SalesReturn => WarehouseStrings.SalesReturns,
                WarehouseDocType.PurchaseOrder => WarehouseStrings.PurchaseOrders,
                WarehouseDocType.PurchaseReturn => WarehouseStrings.PurchaseReturns,
                WarehouseDocType.InboundTransfer => WarehouseStrings.InboundTransfers,
                WarehouseDocType.OutboundTransfer => WarehouseStrings.OutboundTransfers,
                _ => ""
            };
        }

        /// <summary>
        /// Gives the singular label. It follows the same member order and the same empty-string
        /// fallback as GetPluralString, so the two switches should change together.
        /// </summary>
        public static string GetString(this WarehouseDocType value)
        {
            return value switch
            {
                WarehouseDocType.Receipt => WarehouseStrings.Receipt,
                WarehouseDocType.Shipment => WarehouseStrings.Shipment,
                WarehouseDocType.PutAway => WarehouseStrings.PutAway,
                WarehouseDocType.Pick => WarehouseStrings.Pick,
                WarehouseDocType.Movement => WarehouseStrings.Movement,
                WarehouseDocType.SalesOrder => WarehouseStrings.SalesOrder,
                WarehouseDocType.SalesReturn => WarehouseStrings.SalesReturn,
                WarehouseDocType.PurchaseOrder => WarehouseStrings.PurchaseOrder,
                WarehouseDocType.PurchaseReturn => WarehouseStrings.PurchaseReturn,
                WarehouseDocType.InboundTransfer => WarehouseStrings.InboundTransfer,
                WarehouseDocType.OutboundTransfer => WarehouseStrings.OutboundTransfer,
                _ => ""
            };
        }
    }
}
