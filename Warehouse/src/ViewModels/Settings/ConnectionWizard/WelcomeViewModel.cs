/*
 * Opening page of the connection wizard: Start pushes the server type selection page, and Cancel
 * closes the wizard by popping the modal navigation stack.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers.Commands;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class WelcomeViewModel : WarehouseBaseViewModel
    {
        /// <summary>
        /// Like the other wizard commands, a new command is built on each read.
        /// </summary>
        public ICommand StartCommand => new AsyncCommand(StartWizard);

        public ICommand CancelCommand => new AsyncCommand(CancelWizard);

        public async Task StartWizard()
        {
            await GoToPage<RemoteServerTypeViewModel>();
        }

        public async Task CancelWizard()
        {
            await CoreMethods.PopModalNavigationService();
        }
    }
}
