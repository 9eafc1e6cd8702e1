using System.Linq;
using System.Threading.Tasks;
using Warehouse.Controls;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.ViewModels.InboundTransfer
{
    /// <summary>
    /// Inbound transfer lines are worked with the Place action; tracking cannot be specified and
    /// sort order comes from the inbound transfer setting.
    /// </summary>
    public class InboundTransferDetailsViewModel : DocumentDetailsBaseViewModel<InboundTransferHeader, InboundTransferLine>
    {
        protected override bool CanSpecifyTracking => false;
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingInboundTransfers; set => AppSettings.SelectedSortingInboundTransfers = (int)value; }
        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.InboundTransferHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.InboundTransferLine;

        public InboundTransferDetailsViewModel()
        {
            SelectedAction = QuantityPanelActionType.Place;
        }

        protected override async Task GoToHeaderDetails()
        {
            // Flag held only for the duration of the navigation call, so it stays set if GoToPage
            // throws.
            NavigationInProcess = true;
            await GoToPage<InboundTransferHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        /// <summary>
        /// Every bin is accepted here, including an empty one.
        /// </summary>
        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            //Movements can have an empty source bin, this is to allow picking without taking the items from a bin.
            //So, we allow suggesting an empty bin, we won't raise an error at this point, the validation
            //will happen when sending the movement to ERP
            return true;
        }
    }
}
