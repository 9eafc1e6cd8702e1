/*
 * Shipment list page model; all behaviour comes from the generic base.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Shipment
{
    public class ShipmentListViewModel : DocumentListBaseViewModel<ShipmentHeader, ShipmentLine>
    {
    }
}
