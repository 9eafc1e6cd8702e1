/*
 * Header details page for sales returns; all behavior comes from the generic base, typed with
 * sales-return header and line.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.SalesReturn
{
    public class SalesReturnHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<SalesReturnHeader, SalesReturnLine>
    {
        public SalesReturnHeaderDetailsViewModel()
        {
        }
    }
}
