/*
 * Configures the shared document-details screen for movements: bins can be changed, and lines can
 * span several bins, only when the active location allows movement bin changes. Tracking cannot be
 * specified, the taken quantity is checked when placing, license plates cannot be added, the unit
 * of measure can always change, and the sort order is kept in its own app setting.
 */
using System.Threading.Tasks;
using Warehouse.Controls;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Movement
{
    public class MovementDetailsViewModel : DocumentDetailsBaseViewModel<MovementHeader, MovementLine>
    {
        protected override bool MultipleBinsPerLine => CanChangeBin;
        protected override bool CanChangeBin => ActiveLocation.CanChangeMovActivityBins;
        protected override bool CanSpecifyTracking => false;
        protected override bool CheckTakenQuantityWhenPlacing => true;
        public override bool CanAddLicensePlates => false;
        public override bool CanChangeUnitOfMeasure => true;

        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingMovements; set => AppSettings.SelectedSortingMovements = (int)value; }
        public override string ActionTypeFilter => SelectedAction == QuantityPanelActionType.Place ? OptionLabels.Place : OptionLabels.Take;
        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.MovementHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.MovementLine;

        /// <summary>
        /// Keeps NavigationInProcess set for as long as the movement header page for the current
        /// document is opening.
        /// </summary>
        protected override async Task GoToHeaderDetails()
        {
            NavigationInProcess = true;
            await this.GoToPage<MovementHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        /// <summary>
        /// Movements accept any bin, including null, without showing an error.
        /// </summary>
        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            return true;
        }

        public MovementDetailsViewModel() : base()
        {
        }
    }
}
