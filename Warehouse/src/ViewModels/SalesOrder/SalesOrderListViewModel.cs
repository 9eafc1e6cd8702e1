/*
 * List page for sales orders, relying entirely on the generic document list base with sales-order
 * types.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.SalesOrder
{
    public class SalesOrderListViewModel : DocumentListBaseViewModel<SalesOrderHeader, SalesOrderLine>
    {
        public SalesOrderListViewModel()
        {
        }
    }
}
