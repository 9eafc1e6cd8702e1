/*
 * Inbound transfer document list, using the shared document-list base behaviour typed to inbound
 * transfer headers and lines.
 */
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.InboundTransfer
{
    public class InboundTransferListViewModel : DocumentListBaseViewModel<InboundTransferHeader, InboundTransferLine>
    {
        public InboundTransferListViewModel() { }
    }
}
