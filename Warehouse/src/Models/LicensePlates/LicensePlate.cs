/*
 * Defines a Realm-persisted license plate record, keyed by a string Id. It holds type, location,
 * bin and item codes, plus the Modified, SyncId and ServerEntryNo fields it shares with the other
 * sync models.
 */
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models.LicensePlates
{
    public class LicensePlate : RealmObject, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string LicensePlateTypeId { get; set; }
        public string LocationCode { get; set; }
        public string BinCode { get; set; }
        public string ItemNo { get; set; }
        public bool InEmptyBin { get; set; }
        public bool Modified { get; set; } = false;
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; } = 0;
    }
}
