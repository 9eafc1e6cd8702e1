/*
 * Binds the shared header-details screen to outbound transfer headers and lines and adds no
 * behaviour of its own.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.OutboundTransfer
{
    public class OutboundTransferHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<OutboundTransferHeader, OutboundTransferLine>
    {
        public OutboundTransferHeaderDetailsViewModel() : base()
        {
        }
    }
}
