/*
 * Configures the shared document-details screen for picks: lines may use several bins, the taken
 * quantity is checked when placing, and the sort order is kept in its own app setting. Bins that
 * do not allow picking are refused unless the current action is Place.
 */
using SlideOverKit;
using System.Threading.Tasks;
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Pick
{
    public class PickDetailsViewModel : DocumentDetailsBaseViewModel<PickHeader, PickLine>
    {
        protected override bool MultipleBinsPerLine => true;
        protected override bool CheckTakenQuantityWhenPlacing => true;
        /// <summary>
        /// License plates can be added only when the document is editable, the active location
        /// requires placing after picking, and license plates are enabled in the settings.
        /// </summary>
        public override bool CanAddLicensePlates => Editable && ActiveLocation.PickingRequiresPlace && AppSettings.LicensePlatesEnabled;
        /// <summary>
        /// The unit of measure can change only for a selected line whose unit differs from its base
        /// unit; with no line selected this is false.
        /// </summary>
        public override bool CanChangeUnitOfMeasure => (SelectedLine != null) && (SelectedLine.UnitOfMeasureCode != SelectedLine.BaseUnitOfMeasureCode);

        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingPicking; set => AppSettings.SelectedSortingPicking = (int)value; }
        public override string ActionTypeFilter => SelectedAction == QuantityPanelActionType.Place ? OptionLabels.Place : OptionLabels.Take;
        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.PickHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.PickLine;

        public PickDetailsViewModel() : base()
        {
        }

        public bool ButtonActionVisibility => ActiveLocation.PickingRequiresPlace;

        protected override async Task GoToHeaderDetails()
        {
            NavigationInProcess = true;
            await this.GoToPage<PickHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        /// <summary>
        /// A null bin passes. For example, a bin with Pick false is refused with an error during
        /// Take but accepted during Place.
        /// </summary>
        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            if ((bin != null) && !bin.Pick && (SelectedAction != QuantityPanelActionType.Place))
            {
                AlertHelper.ShowError(WarehouseStrings.NoPicksAllowed);
                return false;
            }

            return true;
        }
    }
}
