/*
 * Header details page model for shipments, using the shared base unchanged.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Shipment
{
    public class ShipmentHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<ShipmentHeader, ShipmentLine>
    {
    }
}
