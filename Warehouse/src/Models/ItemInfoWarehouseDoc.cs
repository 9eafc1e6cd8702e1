/*
 * Holds one warehouse document's number, type and quantity, and resolves the document's assigned
 * user on first read. It looks up the header class that matches DocType in Realm and caches the
 * result.
 */
using Warehouse.Models.DocumentHeaders;

namespace Warehouse.Models
{
    //	Not database saved
    public class ItemInfoWarehouseDoc
    {
        /// <summary>
        /// Stays null until a lookup returns a non-null AssignedUserId, so an unmatched document is
        /// searched again on every read.
        /// </summary>
        string _assignedUserId = null;

        public string DocNumber { get; set; }
        public WarehouseDocType DocType { get; set; }
        public decimal Quantity { get; set; }

        public string AssignedUserId
        {
            get
            {
                // With an empty or null DocNumber no lookup runs and null is returned.
                if (_assignedUserId == null && !string.IsNullOrEmpty(DocNumber))
                {
                    var realm = Realms.Realm.GetInstance(App.RealmConfig);
                    // DocNumber is used as the primary key of the chosen header type; a missing
                    // header yields null.
                    switch (DocType)
                    {
                        case WarehouseDocType.Receipt:
                            _assignedUserId = realm.Find<ReceiptHeader>(DocNumber)?.AssignedUserId;
                            break;
                        case WarehouseDocType.Shipment:
                            _assignedUserId = realm.Find<ShipmentHeader>(DocNumber)?.AssignedUserId;
                            break;
                        case WarehouseDocType.PutAway:
                            _assignedUserId = realm.Find<PutAwayHeader>(DocNumber)?.AssignedUserId;
                            break;
                        case WarehouseDocType.Pick:
                            _assignedUserId = realm.Find<PickHeader>(DocNumber)?.AssignedUserId;
                            break;
                        case WarehouseDocType.Movement:
                            _assignedUserId = realm.Find<MovementHeader>(DocNumber)?.AssignedUserId;
                            break;
                        // Any other document type leaves the user unresolved.
                        default:
                            break;
                    }
                }
                return _assignedUserId;
            }
        }

        public string DocTypeTxt => DocType.GetPluralString();
    }
}
