/*
 * Binds the shared header-details screen to movement headers and lines and adds no behaviour of
 * its own.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Movement
{
    public class MovementHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<MovementHeader, MovementLine>
    {
        public MovementHeaderDetailsViewModel() : base()
        {
        }
    }
}
