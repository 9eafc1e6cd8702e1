using System;
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models
{
    /// <summary>
    /// A company of the business system. Id and Name are both the company name.
    /// </summary>
    public class Company : RealmObject, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Modified { get; set; }
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; }

        /// <summary>
        /// When the assigned inventory was last downloaded for this company; null means never.
        /// </summary>
        public DateTimeOffset? LastInventorySync { get; set; }

        /// <summary>
        /// True only within one minute of the last inventory download, as Bin.ContentsUpdated.
        /// </summary>
        public bool InventoryUpdated => LastInventorySync.HasValue && (DateTime.Now - LastInventorySync.Value).TotalMinutes < 1;
    }
}
