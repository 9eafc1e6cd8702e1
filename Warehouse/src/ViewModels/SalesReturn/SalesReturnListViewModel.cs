/*
 * List page for sales returns, relying entirely on the generic document list base with
 * sales-return types.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.SalesReturn
{
    public class SalesReturnListViewModel : DocumentListBaseViewModel<SalesReturnHeader, SalesReturnLine>
    {
        public SalesReturnListViewModel()
        {
        }
    }
}
