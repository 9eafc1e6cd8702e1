/*
 * Stores a license plate type as a Realm object, giving its description, item, unit of measure and
 * sync fields.
 */
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models.LicensePlates
{
    [Preserve(AllMembers = true)]
    public class LicensePlateType : RealmObject, ISyncLocalModel
    {
        /// <summary>
        /// The `new` keyword hides an inherited Id, and PrimaryKey makes Realm keep this value
        /// unique among stored objects.
        /// </summary>
        [PrimaryKey, Preserve]
        public new string Id { get; set; }

        [Preserve]
        public string Description { get; set; }
        
        [Preserve]
        public string ItemDescription { get; set; }
        
        [Preserve]
        public string ItemNo { get; set; }
        
        [Preserve]
        public string UnitOfMeasureCode { get; set; }
        
        [Preserve]
        public bool Modified { get; set; }
        
        [Preserve]
        public string SyncId { get; set; }
        
        [Preserve]
        public int ServerEntryNo { get; set; }
    }
}
