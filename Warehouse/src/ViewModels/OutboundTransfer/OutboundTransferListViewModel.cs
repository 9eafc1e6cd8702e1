/*
 * Binds the shared document list screen to outbound transfer headers and lines and adds no extra
 * behaviour.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.OutboundTransfer
{
    public class OutboundTransferListViewModel : DocumentListBaseViewModel<OutboundTransferHeader, OutboundTransferLine>
    {
        public OutboundTransferListViewModel() : base()
        {
        }
    }
}
