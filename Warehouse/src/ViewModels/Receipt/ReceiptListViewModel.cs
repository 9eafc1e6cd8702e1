/*
 * List page for receipts, relying entirely on the generic document list base with receipt types.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Receipt
{
    public class ReceiptListViewModel : DocumentListBaseViewModel<ReceiptHeader, ReceiptLine>
    {
        public ReceiptListViewModel()
        {
        }
    }
}
