/*
 * Configures the shared document-details screen for purchase orders: expiration dates are taken
 * from scanned barcodes, the sort order is kept in its own app setting, and any bin is accepted
 * without an error.
 */
using SlideOverKit;
using System.Threading.Tasks;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.PurchaseOrder
{
    public class PurchaseOrderDetailsViewModel : DocumentDetailsBaseViewModel<PurchaseOrderHeader, PurchaseOrderLine>
    {
        protected override bool UpdateExpirationDateFromBarcode => true;
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingPurchaseOrders; set => AppSettings.SelectedSortingPurchaseOrders = (int)value; }
        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.PurchaseOrderHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.PurchaseOrderLine;

        public PurchaseOrderDetailsViewModel() : base()
        {
            // The screen opens with Place as the selected action.
            SelectedAction = Controls.QuantityPanelActionType.Place;
        }

        /// <summary>
        /// Keeps NavigationInProcess set while the purchase order header page for the current
        /// document is opening.
        /// </summary>
        protected override async Task GoToHeaderDetails()
        {
            NavigationInProcess = true;
            await this.GoToPage<PurchaseOrderHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            return true;
        }
    }
}
