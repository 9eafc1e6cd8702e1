/*
 * Specializes the shared document details page model for shipments. It turns off bin changes and
 * license plates, and it stores the chosen line order in app settings. While the shipment has a
 * pick pending, it blocks editing, quantity changes and barcode scans. Bins that do not allow
 * shipping are rejected with an error.
 */
using System.Threading.Tasks;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Shipment
{
    public class ShipmentDetailsViewModel : DocumentDetailsBaseViewModel<ShipmentHeader, ShipmentLine>
    {
        protected override bool CanChangeBin => false;
        public override bool CanAddLicensePlates => false;
        /// <summary>
        /// Persisted as an int in AppSettings, so the chosen order is kept after leaving the page.
        /// </summary>
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingShipments; set => AppSettings.SelectedSortingShipments = (int)value; }
        

        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.ShipmentHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.ShipmentLine;


        protected override async Task GoToHeaderDetails()
        {
            // The flag is set around the await so it stays true for the whole navigation.
            NavigationInProcess = true;
            await GoToPage<ShipmentHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        public override bool DocumentCanBeEdited()
        {
            return base.DocumentCanBeEdited() && !SelectedDocument.PickPending;
        }

        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            // No bin selected is accepted here; only a bin that exists and has Ship unset is
            // refused.
            if (bin == null) return true;
            if (!bin.Ship)
            {
                AlertHelper.ShowError(WarehouseStrings.NoShipmentsAllowed);
                return false;
            }

            return true;
        }

        protected override bool CanChangeQuantity(ShipmentLine line, bool showError)
        {
            if (SelectedDocument.PickPending)
            {
                // The error alert appears only when showError is true; the result is false either
                // way.
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.PickPending);
                return false;
            }

            return base.CanChangeQuantity(line, showError);
        }

        protected override async Task OnBarcodeReceived(Barcode barcode)
        {
            // Unlike CanChangeQuantity, a scanned barcode always shows the error and is dropped
            // without reaching the base handler.
            if (SelectedDocument.PickPending)
            {
                AlertHelper.ShowError(WarehouseStrings.PickPending);
                return;
            }
            
            await base.OnBarcodeReceived(barcode);
        }
    }
}
