/*
 * Wizard step where the user picks Online, on-premises or demo as the server type. It preselects
 * the stored type and, on confirm, stores the choice and routes to the matching page. Opening the
 * page clears demo values and swaps a stored DEMO type for Online, so demo is never preselected.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers.Commands;
using Warehouse.Models;
using Warehouse.Resources;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class RemoteServerTypeViewModel : WarehouseBaseViewModel
    {
        private List<RemoteServerType> _remoteServerTypes;
        private RemoteServerType _selectedRemoteServerType;

        public ConnectionSettings ConnectionSettings
        {
            get { return AppSettings.ConnectionSettings; }
        }

        /// <summary>
        /// Can execute only with a selection. Because each read builds a new command, raising this
        /// property's name makes the view fetch one whose check runs again.
        /// </summary>
        public ICommand ConfirmServerTypeCommand => new AsyncCommand(ConfirmServerType, t => SelectedRemoteServerType != null);

        public ICommand BackButtonCommand => new AsyncCommand(GoBackToWelcomeScreen);

        public List<RemoteServerType> RemoteServerTypes
        {
            get { return _remoteServerTypes; }
            set
            {
                if (Equals(RemoteServerTypes, value)) return;

                _remoteServerTypes = value;
                RaisePropertyChanged(nameof(RemoteServerTypes));
            }
        }

        public RemoteServerType SelectedRemoteServerType
        {
            get { return _selectedRemoteServerType; }
            set
            {
                if (Equals(_selectedRemoteServerType, value)) return;

                _selectedRemoteServerType = value;
                // Announces the command so the confirm button's enabled state follows the
                // selection.
                RaisePropertyChanged(nameof(ConfirmServerTypeCommand));
                RaisePropertyChanged(nameof(SelectedRemoteServerType));
            }
        }

        public RemoteServerTypeViewModel()
        {
            // Runs before the swap below, since after it the DEMO check could no longer detect
            // leftover demo values.
            if (ConnectionSettings.RemoteServerType == RemoteServerTypeId.DEMO)
            {
                CleanDemoValues();
            }
            RemoteServerTypes = new List<RemoteServerType>
            {
                new RemoteServerType { Id = RemoteServerTypeId.Online, Name = WarehouseStrings.BCOnline },
                new RemoteServerType { Id = RemoteServerTypeId.OnPremise, Name = WarehouseStrings.BCOrNAVOnPrem },
                new RemoteServerType { Id = RemoteServerTypeId.DEMO, Name = WarehouseStrings.DemoEnvironment }
            };
            if(ConnectionSettings.RemoteServerType == RemoteServerTypeId.DEMO)
            {
                ConnectionSettings.RemoteServerType = RemoteServerTypeId.Online;
            }

            // The field is still null during construction, so this always runs. A stored type
            // matching no entry leaves nothing selected and confirm disabled.
            if (SelectedRemoteServerType == null)
                SelectedRemoteServerType = RemoteServerTypes.FirstOrDefault(st => st.Id == ConnectionSettings.RemoteServerType);
        }

        private async Task ConfirmServerType()
        {
            // Read before the overwrite below, so it reflects the type stored before this confirm.
            bool remoteServerWasOnline = ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online;
            ConnectionSettings.RemoteServerType = SelectedRemoteServerType.Id;

            switch (SelectedRemoteServerType.Id)
            {
                case RemoteServerTypeId.DEMO:
                    // Demo values are written, and the next page only confirms the settings.
                    ConnectionSettings.SetDemoValues();
                    await GoToPage<ConfirmSettingsViewModel>();
                    break;
                case RemoteServerTypeId.Online:
                    // Online always uses the BC version before the sign-in page.
                    ConnectionSettings.NavVersion = NavVersionId.BC;
                    await GoToPage<M365LoginViewModel>();
                    break;
                default:
                    // Switching from Online to on-premises resets the version and clears the
                    // credentials so the online ones are not carried over. Server address and
                    // instance are kept.
                    if (remoteServerWasOnline)
                    {
                        ConnectionSettings.NavVersion = NavVersionId.BC;
                        ConnectionSettings.Username = "";
                        ConnectionSettings.Password = "";
                    }
                    await GoToPage<OnPremSettingsViewModel>();
                    break;
            }
        }

        private async Task GoBackToWelcomeScreen()
        {
            await CoreMethods.PopPageModel(animate: true);
        }

        /// <summary>
        /// Only version, instance, address and credentials are reset; ports, timeout and SSL flags
        /// are left as they were.
        /// </summary>
        private void CleanDemoValues()
        {
            ConnectionSettings.NavVersion = NavVersionId.BC;


            ConnectionSettings.ServerInstance = "";
            ConnectionSettings.ServerAddress = "";
            ConnectionSettings.Password = "";
            ConnectionSettings.Username = "";
        }

    }
}
