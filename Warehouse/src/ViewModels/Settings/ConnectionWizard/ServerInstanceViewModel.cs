/*
 * Lets the user pick a server instance from a list passed in as init data. Entries are sorted by
 * name, and the one whose name matches the stored ServerInstance is preselected. Confirming writes
 * the chosen name into the shared settings, downloads companies and moves to the company page. A
 * download or navigation failure is shown in ErrorMessage with the exception text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using Warehouse.Models;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class ServerInstanceViewModel : WarehouseBaseViewModel
    {
        private List<BusinessCentralInstanceInfo> _instances = new List<BusinessCentralInstanceInfo>();

        private BusinessCentralInstanceInfo _selectedServerInstance;
        private string _errorMessage;

        public ConnectionSettings ConnectionSettings
        {
            get { return AppSettings.ConnectionSettings; }
        }

        public List<BusinessCentralInstanceInfo> Instances
        {
            get => _instances;
            set
            {
                if (Equals(Instances, value)) return;

                _instances = value;
                RaisePropertyChanged(nameof(Instances));
            }
        }

        public BusinessCentralInstanceInfo SelectedServerInstance
        {
            get => _selectedServerInstance;
            set
            {
                if (Equals(_selectedServerInstance, value)) return;

                _selectedServerInstance = value;
                // Announces the command so the confirm button's enabled state follows the
                // selection.
                RaisePropertyChanged(nameof(ConfirmServerInstanceCommand));
                RaisePropertyChanged(nameof(SelectedServerInstance));
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;

                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorMessage));
            }
        }

        public ICommand ConfirmServerInstanceCommand => new AsyncCommand(ConfirmServerInstance, t => SelectedServerInstance != null);

        public ICommand BackButtonCommand => new AsyncCommand(GoBack);

        public override void Init(object initData)
        {
            if (initData != null)
            {
                // Init data that is not a list of instances leaves Instances as the initial empty
                // list.
                var config = initData as List<BusinessCentralInstanceInfo>;

                if (config != null)
                {
                    Instances = config.OrderBy(inst => inst.Name).ToList();
                    // Returns null when no instance name matches the stored one, which leaves
                    // confirm disabled.
                    SelectedServerInstance = Instances.FirstOrDefault(inst => inst.Name == ConnectionSettings.ServerInstance);
                }
            }

            base.Init(initData);
        }

        public async Task ConfirmServerInstance()
        {
            // The method is public and can be called without the command's check, so the null case
            // is guarded here too.
            if (SelectedServerInstance == null) return;

            // Written before the download and kept even if the download fails.
            ConnectionSettings.ServerInstance = SelectedServerInstance.Name;

            UserDialogs.Instance.ShowLoading(WarehouseStrings.DownloadingCompanies);
            try
            {
                await _services.DownloadCompanies();
                await GoToPage<CompanyViewModel>();
            }
            catch (Exception e)
            {
                // The exception message is placed into the localized error text, and the user
                // stays on this page.
                ErrorMessage = string.Format(WarehouseStrings.O365DownloadCompaniesError, e.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public async Task GoBack()
        {
            await CoreMethods.PopPageModel(animate: true);
        }

    }
}
