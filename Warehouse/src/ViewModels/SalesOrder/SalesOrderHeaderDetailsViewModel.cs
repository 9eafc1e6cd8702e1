/*
 * Header details page for sales orders; all behavior comes from the generic base, typed with
 * sales-order header and line.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.SalesOrder
{
    public class SalesOrderHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<SalesOrderHeader, SalesOrderLine>
    {
        public SalesOrderHeaderDetailsViewModel()
        {
        }
    }
}
