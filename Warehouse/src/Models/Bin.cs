/*
 * Realm-stored warehouse bin, keyed by Id and indexed by Code. It carries its location and zone,
 * flags for the activities allowed in it (pick, put-away, receive, ship), and sync bookkeeping
 * fields from ISyncLocalModel.
 */
using System;
using Realms;

namespace Warehouse.Models
{
    using Warehouse.Services.Sync;

    [Preserve(AllMembers = true)]
    public class Bin : RealmObject, ISyncLocalModel
    {
        [PrimaryKey, Preserve] public string Id { get; set; }

        [Preserve] public string LocationCode { get; set; }
        /// <summary>
        /// BinCode
        /// </summary>
        [Preserve, Indexed]
        public string Code { get; set; }
        /// <summary>
        /// Description
        /// </summary>
        [Preserve] public string Description { get; set; }
        /// <summary>
        /// ZoneCode
        /// </summary>
        [Preserve] public string ZoneCode { get; set; }

        [Preserve] public bool Pick { get; set; }
        [Preserve] public bool PutAway { get; set; }
        [Preserve] public bool Receive { get; set; }
        [Preserve] public bool Ship { get; set; }

        [Preserve] public bool Modified { get; set; }
        [Preserve] public string SyncId { get; set; }

        [Preserve] public int ServerEntryNo { get; set; }

        [Preserve] public DateTimeOffset? LastContentsUpdated { get; set; }

        /// <summary>
        /// True only if the contents were refreshed less than one minute before now. For example,
        /// 30 seconds ago gives true, and 90 seconds ago or no timestamp gives false.
        /// </summary>
        public bool ContentsUpdated => LastContentsUpdated.HasValue ? (DateTime.Now - LastContentsUpdated.Value).TotalMinutes < 1 : false;

        /// <summary>
        /// Realm needs a parameterless constructor to materialize stored bins.
        /// </summary>
        [Preserve]
        public Bin()
        {
        }
    }
}
