/*
 * Stores a barcode in Realm, mapping a scanned code to an item number, a variant and a unit of
 * measure with its quantity per unit. It is a sync model like Item.
 */
using Newtonsoft.Json;
using Realms;

namespace Warehouse.Models
{
    public class ItemBarcode : RealmObject, Warehouse.Services.Sync.ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Code { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }
        public string InternationalStandardCode { get; set; }
        public bool Modified { get; set; }
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; }

    }
}
