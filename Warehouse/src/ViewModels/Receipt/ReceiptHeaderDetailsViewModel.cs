/*
 * Header details page for receipts; all behavior comes from the generic base, typed with receipt
 * header and line.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Receipt
{
    public class ReceiptHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<ReceiptHeader, ReceiptLine>
    {
        public ReceiptHeaderDetailsViewModel()
        {
        }
    }
}
