/*
 * Binds the shared document list screen to purchase order headers and lines and adds no extra
 * behaviour.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.PurchaseOrder
{
    public class PurchaseOrderListViewModel : DocumentListBaseViewModel<PurchaseOrderHeader, PurchaseOrderLine>
    {
        public PurchaseOrderListViewModel() : base()
        {
        }
    }
}
