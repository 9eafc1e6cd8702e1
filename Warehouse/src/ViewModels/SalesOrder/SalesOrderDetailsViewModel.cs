/*
 * Sales order version of the shared document details screen. Sorting is read from and written to
 * the sales-order entry in AppSettings, printing uses the sales-order options, and the header
 * button opens the sales order header page.
 */
using System.Threading.Tasks;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.SalesOrder
{
    public class SalesOrderDetailsViewModel : DocumentDetailsBaseViewModel<SalesOrderHeader, SalesOrderLine>
    {
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingSalesOrders; set => AppSettings.SelectedSortingSalesOrders = (int)value; }

        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.SalesOrderHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.SalesOrderLine;

        public SalesOrderDetailsViewModel() : base() { }

        protected override async Task GoToHeaderDetails()
        {
            // The flag stays raised for the whole awaited navigation and is cleared once it
            // completes.
            NavigationInProcess = true;
            await GoToPage<SalesOrderHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            // No bin is rejected for sales orders, including null, so no error is ever shown here.
            return true;
        }
    }
}
