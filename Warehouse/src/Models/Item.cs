/*
 * Stores a warehouse item in a Realm database, and implements ISyncLocalModel alongside its
 * Modified, SyncId and ServerEntryNo fields. It carries separate serial and lot tracking flags for
 * each family of warehouse document. IsTrackingRequired picks the pair of flags that applies to a
 * given document type. The global AppSettings.TrackingSetupAvailable switch overrides all of them.
 */
using Newtonsoft.Json;
using Realms;

namespace Warehouse.Models
{
    public class Item : RealmObject, Warehouse.Services.Sync.ISyncLocalModel
    {
        /// <summary>
        /// Realm keeps primary keys unique, so each Id identifies one stored item.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }
        public string No { get; set; }
        public string Description { get; set; }
        public bool Modified { get; set; }
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; }
        public string BaseUnitOfMeasure { get; set; }
        public string BaseUOMInternationalStdCode { get; set; }
        public string PutAwayUnifOfMeasure { get; set; }
        public bool IsContainer { get; set; }

        /// <summary>
        /// Indexed so Realm queries that filter on GTIN are faster.
        /// </summary>
        [Indexed]
        public string GTIN { get; set; }

        public bool TrackSerialNo { get; set; }
        public bool TrackLotNo { get; set; }

        /// <summary>
        /// These flags are read only through the switch in IsTrackingRequired, one Serial/Lot pair
        /// per document family.
        /// </summary>
        public bool SerialPurchaseTracking { get; set; }
        public bool LotPurchaseTracking { get; set; }
        public bool SerialPurchaseReturnTracking { get; set; }
        public bool LotPurchaseReturnTracking { get; set; }
        public bool SerialTransferTracking { get; set; }
        public bool LotTransferTracking { get; set; }
        public bool SerialWarehouseTracking { get; set; }
        public bool LotWarehouseTracking { get; set; }
        public bool SerialSalesReturnTracking { get; set; }
        public bool LotSalesReturnTracking { get; set; }
        public bool SerialSalesTracking { get; set; }
        public bool LotSalesTracking { get; set; }

        public bool IsTrackingRequired(WarehouseDocType docType, out bool serialRequired, out bool lotRequired )
        {
            // Both outputs are cleared first, so callers get false for both on the early return
            // and for any document type the switch does not list.
            serialRequired = false;
            lotRequired = false;

            // With tracking setup unavailable, the item's flags are ignored and no tracking is
            // reported.
            if (!AppSettings.TrackingSetupAvailable)
                return false;

            // For example, docType Pick with SerialWarehouseTracking true and LotWarehouseTracking
            // false gives serialRequired true, lotRequired false, and a return value of true.
            switch (docType)
            {
                case WarehouseDocType.Receipt:
                case WarehouseDocType.PurchaseOrder:
                case WarehouseDocType.InvtPutAway:
                    serialRequired = SerialPurchaseTracking;
                    lotRequired = LotPurchaseTracking;
                    break;

                case WarehouseDocType.Shipment:
                case WarehouseDocType.SalesOrder:
                case WarehouseDocType.InvtPick:
                    serialRequired = SerialSalesTracking;
                    lotRequired = LotSalesTracking;
                    break;

                // PutAway and Pick use the warehouse flags, while InvtPutAway and InvtPick above
                // use the purchase and sales flags.
                case WarehouseDocType.PutAway:
                case WarehouseDocType.Pick:
                case WarehouseDocType.Movement:
                case WarehouseDocType.InvtMovement:
                    serialRequired = SerialWarehouseTracking;
                    lotRequired = LotWarehouseTracking;
                    break;

                case WarehouseDocType.PurchaseReturn:
                    serialRequired = SerialPurchaseReturnTracking;
                    lotRequired = LotPurchaseReturnTracking;
                    break;

                case WarehouseDocType.OutboundTransfer:
                case WarehouseDocType.InboundTransfer:
                    serialRequired = SerialTransferTracking;
                    lotRequired = LotTransferTracking;
                    break;

                case WarehouseDocType.SalesReturn:
                    serialRequired = SerialSalesReturnTracking;
                    lotRequired = LotSalesReturnTracking;
                    break;

            }

            // True when either kind of tracking applies, so callers can test the result and then
            // read the out values for detail.
            return serialRequired || lotRequired;

        }
    }
}
