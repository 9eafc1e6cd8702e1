/*
 * Specializes the shared document details screen for receipts. The sort order lives in the
 * receipt-specific AppSettings entry, printing uses the receipt header and line options, and the
 * quantity panel starts on the Place action. Bins are checked before use, and the header button
 * opens the receipt header page.
 */
using System.Threading.Tasks;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Receipt
{
    public class ReceiptDetailsViewModel : DocumentDetailsBaseViewModel<ReceiptHeader, ReceiptLine>
    {
        /// <summary>
        /// Turns on the base class's expiration-date update from scanned barcodes for receipt
        /// lines.
        /// </summary>
        protected override bool UpdateExpirationDateFromBarcode => true;

        /// <summary>
        /// Stored as an int in AppSettings and cast back to OrderType on every read.
        /// </summary>
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingReceipts; set => AppSettings.SelectedSortingReceipts = (int)value; }

        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.ReceiptHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.ReceiptLine;

        public ReceiptDetailsViewModel() : base()
        {   
            SelectedAction = Controls.QuantityPanelActionType.Place;
        }

        protected override async Task GoToHeaderDetails()
        {
            NavigationInProcess = true;
            await GoToPage<ReceiptHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            // A null bin passes. Only a bin whose Receive flag is false is rejected, after the
            // error is shown.
            if (bin != null && !bin.Receive)
            {
                AlertHelper.ShowError(WarehouseStrings.NoReceiptsAllowed);
                return false;
            }
            return true;
        }
    }
}
