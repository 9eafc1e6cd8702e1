/*
 * Defines an inventory count line that is stored in Realm and also implements the sync local-model
 * interface. It exposes a status color for display, computed on each read from application
 * resources using its quantities and sync flags. When the verified quantity changes, it also
 * raises a change notice for the color so bound views redraw.
 */
using Realms;
using Warehouse.Services.Sync;
using Xamarin.Forms;

namespace Warehouse.Models
{
    public class InventoryLine : RealmObject, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string LocationCode { get; set; }
        [Indexed]
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public string Description { get; set; }

        public bool Modified { get; set; }
        public int LineNo { get; set; }
        [Indexed]
        public string BinCode { get; set; }
        public string LicensePlateId { get; set; }
        public string LicensePlateTypeCode { get; set; }
        public decimal? QuantityExpected { get; set; }
        public decimal QuantityVerified { get; set; }
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; }
        public int BatchLineNo { get; set; }

        public bool IsContainer { get; set; } = false;

        public Xamarin.Forms.Color StatusColor
        {
            get
            {
                // A deleted or detached Realm object is invalid, and reading its properties would
                // throw, so the default color is returned before any quantity is touched.
                if (!IsValid)
                {
                    return (Color)Application.Current.Resources["DefaultQuantityLabelColor"];
                }

                if (QuantityExpected.HasValue)
                {
                    // Only an exact match counts as complete: expected 5 with verified 5 is
                    // complete, while verified 4 or 6 falls through to the warning or default
                    // checks.
                    if (QuantityVerified == QuantityExpected.Value)
                    {
                        return (Color)Application.Current.Resources["CompletedQuantityLabelColor"];
                    }
                }

                //this line cuz QuantityExpected is nullable no reason to add below check if already true
                if (!QuantityExpected.HasValue && QuantityVerified > 0)
                {
                    return (Color)Application.Current.Resources["CompletedQuantityLabelColor"];
                }

                // Lines that are not complete but were edited locally or already carry a server
                // entry get the warning color.
                if (Modified || ServerEntryNo != 0)
                {
                    return (Color)Application.Current.Resources["WarningQuantityLabelColor"];
                }

                return (Color)Application.Current.Resources["DefaultQuantityLabelColor"];

            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // StatusColor has no stored value of its own, so its change notice is sent here when
            // the verified quantity changes.
            if (propertyName == nameof(QuantityVerified))
            {
                RaisePropertyChanged(nameof(StatusColor));
            }
        }
    }
}
