/*
 * Header detail view for inbound transfer documents, using the shared header-details base
 * behaviour typed to inbound transfer headers and lines.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.InboundTransfer
{
    public class InboundTransferHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<InboundTransferHeader, InboundTransferLine>
    {
        public InboundTransferHeaderDetailsViewModel() { }
    }
}
