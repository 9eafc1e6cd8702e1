/*
 * Realm-persisted warehouse location holding its code, name and a set of flags that switch
 * individual warehouse operations and document types on or off, plus a computed DefaultBin. The
 * class is marked Preserve for all members, implements ISyncLocalModel and is stored locally by
 * Realm with Id as its primary key.
 */
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models
{
    [Realms.PreserveAttribute(AllMembers = true)]
    public class Location : RealmObject, ISyncLocalModel
    {
        [PrimaryKey, Realms.PreserveAttribute]
        public string Id { get; set; }

        public string UserId { get; set; }

        // --------------------------------------------------------------------
        // LOCATION INFORMATION
        // --------------------------------------------------------------------

        public string Code { get; set; }

        public string Name { get; set; }

        // --------------------------------------------------------------------
        // LOCATION CONFIGURATION
        // --------------------------------------------------------------------

        public bool ShipmentsEnabled { get; set; }

        public bool ReceiptsEnabled { get; set; }

        public bool PutawayEnabled { get; set; }

        public bool PickingEnabled { get; set; }

        public bool MovActivitiesEnabled { get; set; }

        public bool CanChangeMovActivityBins { get; set; }

        public bool AdHocMovementsEnabled { get; set; }

        public bool InventoryEnabled { get; set; }

        public bool InventoryShowExpected { get; set; }

        public bool InventoryOnlyAssigned { get; set; }

        public bool AssignedTasksEnabled { get; set; }

        public bool InfoEnabled { get; set; }

        public bool Modified { get; set; }

        public string SyncId { get; set; }

        public int ServerEntryNo { get; set; }

        public bool PutawayRequiresTake { get; set; }

        public bool PickingRequiresPlace { get; set; }

        public bool PostEnabled { get; set; }

        public bool SalesOrdersEnabled { get; set; }

        public bool SalesReturnsEnabled { get; set; }

        public bool PurchaseOrdersEnabled { get; set; }

        public bool PurchaseReturnsEnabled { get; set; }

        public bool OutboundTransfersEnabled { get; set; }

        public bool InboundTransfersEnabled { get; set; }

        public bool BinMandatory { get; set; }

        public bool Advanced { get; set; }

        /// <summary>
        /// Cache for DefaultBin; it starts null and is filled on the first read while BinMandatory
        /// is false.
        /// </summary>
        private Bin _defaultBin = null;

        /// <summary>
        /// Ignored keeps this property out of the Realm schema, so the bin is never stored and is
        /// rebuilt for each object instance.
        /// </summary>
        [Ignored]
        public Bin DefaultBin
        {
            get
            {
                // The bin is built only once per instance, so later edits to Name or Code do not
                // show up in the cached bin.
                if (!this.BinMandatory && _defaultBin == null)
                {
                    // Synthetic bin with empty Code and Id that allows receive, put-away, pick and
                    // ship. Description uses Name and falls back to Code, so Name "" with Code
                    // "MAIN" gives "MAIN".
                    _defaultBin = new Bin
                    {
                        Code = "",
                        Description = string.IsNullOrEmpty(Name) ? Code : Name,
                        LocationCode = Code,
                        Id = "",
                        Pick = true,
                        PutAway = true,
                        Receive = true,
                        Ship = true,
                        ZoneCode = ""
                    };
                }

                // When BinMandatory is true the result is null even if a bin was cached earlier,
                // so callers must handle null.
                return this.BinMandatory ? null : _defaultBin;
            }
        }
    }
}
