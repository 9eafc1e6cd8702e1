/*
 * Binds the shared header-details screen to pick headers and lines and adds no behaviour of its
 * own.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Pick
{
    public class PickHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<PickHeader, PickLine>
    {
        public PickHeaderDetailsViewModel() : base()
        {
        }
    }
}
