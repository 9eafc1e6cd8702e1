/*
 * Page model for the credits screen, adding nothing to its base.
 */
using Xamarin.Forms;

namespace Warehouse.ViewModels.Settings
{
    public class CreditsViewModel : WarehouseBaseViewModel
    {
        public CreditsViewModel()
        {
        }
    }
}
