/*
 * Binds the shared document list screen to movement headers and lines and adds no behaviour.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Movement
{
    public class MovementListViewModel : DocumentListBaseViewModel<MovementHeader, MovementLine>
    {
        public MovementListViewModel() : base()
        {
        }
    }
}
