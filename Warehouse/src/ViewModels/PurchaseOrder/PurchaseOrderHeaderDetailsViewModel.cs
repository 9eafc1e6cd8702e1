/*
 * Binds the shared header-details screen to purchase order headers and lines and adds no behaviour
 * of its own.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.PurchaseOrder
{
    public class PurchaseOrderHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<PurchaseOrderHeader, PurchaseOrderLine>
    {
        public PurchaseOrderHeaderDetailsViewModel() : base()
        {
        }
    }
}
