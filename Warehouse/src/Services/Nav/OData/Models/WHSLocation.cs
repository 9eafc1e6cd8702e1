/*
 * Holds per-location feature switches as plain booleans, plus two members with extra logic.
 * AdHocMovementsEnabled is an alias that shares storage with ManualMovementsEnabled. Advanced
 * returns an explicit value once one has been assigned, and otherwise derives one from the
 * picking, put-away, receipt, shipment and bin flags. The constructor turns BinMandatory on, so
 * the derived Advanced value depends only on the other four flags until BinMandatory is changed.
 * GetSingleNavId returns Code.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSLocation : ISyncNavModel
    {
        public string UserId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }

        public bool ShipmentsEnabled { get; set; }
        public bool ReceiptsEnabled { get; set; }
        public bool PutawayEnabled { get; set; }
        public bool PickingEnabled { get; set; }
        public bool MovActivitiesEnabled { get; set; }
        public bool CanChangeMovActivityBins { get; set; }
        public bool InfoEnabled { get; set; }

        public bool ManualMovementsEnabled { get; set; }
        /// <summary>
        /// Reads and writes ManualMovementsEnabled directly, so assigning either property changes
        /// both, and whichever is assigned last wins.
        /// </summary>
        public bool AdHocMovementsEnabled { get => ManualMovementsEnabled; set => ManualMovementsEnabled = value; }
        
        public bool InventoryEnabled { get; set; }
        public bool InventoryShowExpected { get; set; }
        public bool InventoryOnlyAssigned { get; set; }
        public bool AssignedTasksEnabled { get; set; }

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

        /// <summary>
        /// Null means Advanced has never been assigned. The setter only accepts bool, so once a
        /// value is assigned the derived default no longer applies for the life of the instance.
        /// </summary>
        bool? _advanced;
        /// <summary>
        /// Example: with PickingEnabled and ReceiptsEnabled true and BinMandatory left at its
        /// default of true, Advanced reads true; assigning Advanced = false makes it read false
        /// from then on.
        /// </summary>
        public bool Advanced
        {
            get
            {
                //if explicitly set then return that
                if (_advanced != null)
                    return _advanced ?? false;

                //default to advanced mode if pick or putaway and receipt or shipment are enabled with mandatory bins
                return (PickingEnabled || PutawayEnabled)
                    && (ShipmentsEnabled || ReceiptsEnabled)
                    && BinMandatory;                    
            }
            set => _advanced = value;
        }

        /// <summary>
        /// BinMandatory defaults to true, so a location that never sets it counts as having
        /// mandatory bins when Advanced is derived.
        /// </summary>
        public WHSLocation()
        {
            BinMandatory = true;
        }

        public string GetSingleNavId()
        {
            return Code;
        }
    }
}
