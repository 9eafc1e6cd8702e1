/*
 * Realm-stored record of one ad hoc stock movement: an item, with optional variant, lot, serial
 * and license plate, taken from a source bin and placed into a destination bin, along with sync
 * bookkeeping. The optional codes default to empty rather than null. A derived status color
 * compares placed quantity with taken quantity. The property-change override re-raises that color
 * whenever either quantity changes, so bound labels refresh.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FreshMvvm;
using Realms;
using Warehouse.Services.Sync;
using Xamarin.Forms;

namespace Warehouse.Models
{
    [Preserve(AllMembers = true)]
    public class AdHocMovement : RealmObject, ISyncLocalModel
    {
        [PrimaryKey, Preserve] public string Id { get; set; }

        [Preserve] public string LocationCode { get; set; }

        [Preserve, Indexed] public string ItemNo { get; set; }
        [Preserve] public string VariantCode { get; set; } = "";
        [Preserve] public string LotNo { get; set; } = "";
        [Preserve] public string SerialNo { get; set; } = "";

        [Preserve] public string FromZoneCode { get; set; }
        [Preserve] public string FromBinCode { get; set; }
        [Preserve] public string ToZoneCode { get; set; } = "";
        [Preserve] public string ToBinCode { get; set; } = "";

        [Preserve] public string FromLicensePlateId { get; set; } = "";
        [Preserve] public string ToLicensePlateId { get; set; } = "";
        [Preserve] public bool IsContainer { get; set; }

        [Preserve] public decimal QtyTaken { get; set; }
        [Preserve] public string UnitOfMeasureCode { get; set; }
        [Preserve] public decimal QtyPerUnitOfMeasure { get; set; }
        [Preserve] public decimal QtyPlaced { get; set; }
        
        [Preserve] public string Description { get; set; }
        [Preserve] public bool Completed { get; set; }

        [Preserve] public int ServerEntryNo { get; set; }
        [Preserve] public bool Modified { get; set; }

        [Preserve] public string SyncId { get; set; }

        /// <summary>
        /// Joins the source-side fields with underscores, and nulls print as empty. For example,
        /// location A, bin B1, no plate, item 100, no variant, lot or serial, and unit PCS give
        /// "A_B1__100____PCS".
        /// </summary>
        public string SourceItemKey => $"{LocationCode}_{FromBinCode}_{FromLicensePlateId}_{ItemNo}_{VariantCode}_{LotNo}_{SerialNo}_{UnitOfMeasureCode}";

        public Color StatusColor
        {
            get
            {
                // A deleted or invalidated Realm object cannot have its properties read, so this
                // check must come before the quantity reads.
                if (!IsValid) return (Color)Application.Current.Resources["DefaultQuantityLabelColor"];
                // This check runs before the equality test, so taken 0 and placed 0 shows the
                // default color, not completed. Taken 5 and placed 5 is completed, and placed 3 is
                // a warning.
                if (QtyPlaced == decimal.Zero) return (Color)Application.Current.Resources["DefaultQuantityLabelColor"];
                if (QtyPlaced == QtyTaken) return (Color)Application.Current.Resources["CompletedQuantityLabelColor"];
                return (Color)Application.Current.Resources["WarningQuantityLabelColor"];
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            // StatusColor has no setter, so it only notifies listeners when this override raises
            // it for QtyTaken or QtyPlaced changes.
            if (propertyName == nameof(QtyTaken) || propertyName == nameof(QtyPlaced))
            {
                RaisePropertyChanged(nameof(StatusColor));
            }
        }

        /// <summary>
        /// Realm materializes stored objects through this parameterless constructor, and Preserve
        /// keeps the linker from stripping it.
        /// </summary>
        [Preserve]
        public AdHocMovement()
        {

        }
    }
}
