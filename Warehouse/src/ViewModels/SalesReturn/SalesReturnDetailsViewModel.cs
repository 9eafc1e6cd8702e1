/*
 * Sales return version of the shared document details screen. Sorting uses the sales-return entry
 * in AppSettings, printing uses the sales-return options, the quantity panel starts on the Place
 * action, and the header button opens the sales return header page.
 */
using System.Threading.Tasks;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.SalesReturn
{
    public class SalesReturnDetailsViewModel : DocumentDetailsBaseViewModel<SalesReturnHeader, SalesReturnLine>
    {
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingSalesReturns; set => AppSettings.SelectedSortingSalesReturns = (int)value; }

        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.SalesReturnHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.SalesReturnLine;

        public SalesReturnDetailsViewModel() : base()
        {
            // Set after the base constructor has run, so the base cannot overwrite this starting
            // action.
            SelectedAction = Controls.QuantityPanelActionType.Place;
        }

        protected override async Task GoToHeaderDetails()
        {
            NavigationInProcess = true;
            await GoToPage<SalesReturnHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            // Every bin is accepted, including null, and no message is shown.
            return true;
        }
    }
}
