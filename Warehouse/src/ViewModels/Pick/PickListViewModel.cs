/*
 * Binds the shared document list screen to pick headers and lines and leaves it unchanged.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Pick
{
    public class PickListViewModel : DocumentListBaseViewModel<PickHeader, PickLine>
    {
        public PickListViewModel() : base()
        {
        }
    }
}
