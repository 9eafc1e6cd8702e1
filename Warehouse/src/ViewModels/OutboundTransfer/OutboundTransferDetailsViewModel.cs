/*
 * Fills in the outbound-transfer specifics for the shared document details base: sort order is
 * kept in its own app setting, printing uses the outbound-transfer header and line options, and
 * the header action opens the header details page for the selected document.
 */
using System.Threading.Tasks;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.OutboundTransfer
{
    /// <summary>
    /// Outbound transfer line details, using the base defaults apart from sorting, printing and
    /// header navigation.
    /// </summary>
    public class OutboundTransferDetailsViewModel : DocumentDetailsBaseViewModel<OutboundTransferHeader, OutboundTransferLine>
    {
        /// <summary>
        /// The setting holds the order as an int and is cast back to OrderType, separate from the
        /// other document types' sort settings.
        /// </summary>
        public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingOutboundTransfers; set => AppSettings.SelectedSortingOutboundTransfers = (int)value; }
        public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.OutboundTransferHeader;
        public override LinePrintingOptions LinePrintingOptions => PrintingOptions.OutboundTransferLine;

        public OutboundTransferDetailsViewModel() : base()
        {
        }

        protected override async Task GoToHeaderDetails()
        {
            // NavigationInProcess is held true only while the header page navigation is awaited.
            NavigationInProcess = true;
            await this.GoToPage<OutboundTransferHeaderDetailsViewModel>(SelectedDocument);
            NavigationInProcess = false;
        }

        /// <summary>
        /// Outbound transfers accept any bin, including null.
        /// </summary>
        protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
        {
            return true;
        }
    }
}
