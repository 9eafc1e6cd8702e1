/*
 * Shows a final summary of the connection settings and saves them. The constructor sets exactly
 * one of three message flags from the remote server type, with on-premises as the fallback for any
 * type that is neither demo nor online. Confirming saves the shared settings and then closes the
 * modal wizard; on iOS the stack is first popped to its root without animation.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers.Commands;
using Warehouse.Models;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class ConfirmSettingsViewModel : WarehouseBaseViewModel
    {
		/// <summary>
		/// A new command is built on every read, and neither command has a CanExecute check.
		/// </summary>
		public ICommand ConfirmConnectionSettingsCommand => new AsyncCommand(ConfirmConnectionSettings); 
		public ICommand BackButtonCommand => new AsyncCommand(GoBack);

		public ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;

		private bool _showDemoConfiguredMessage;
		public bool ShowDemoConfiguredMessage
        {
            get => _showDemoConfiguredMessage;
            private set
            {
                if (_showDemoConfiguredMessage == value) return;
                _showDemoConfiguredMessage = value;
                RaisePropertyChanged();
            }
        }

		private bool _showOnlineConfiguredMessage;
		public bool ShowOnlineConfiguredMessage
		{
			get => _showOnlineConfiguredMessage;
			private set
			{
				if (_showOnlineConfiguredMessage == value) return;
				_showOnlineConfiguredMessage = value;
				RaisePropertyChanged();
			}
		}

		private bool _showOnpremConfiguredMessage;
		public bool ShowOnpremConfiguredMessage
		{
			get => _showOnpremConfiguredMessage;
			private set
			{
				if (_showOnpremConfiguredMessage == value) return;
				_showOnpremConfiguredMessage = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Built fresh from the stored version value on each read, so it reflects the settings at
		/// that moment.
		/// </summary>
		public NavVersion SelectedNavVersion
        {
            get => new NavVersion(AppSettings.ConnectionSettings.NavVersion);
        }


        public ConfirmSettingsViewModel()
        {
            ShowDemoConfiguredMessage = ConnectionSettings.RemoteServerType == RemoteServerTypeId.DEMO;
            ShowOnlineConfiguredMessage = ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online;
            // Any server type other than demo or online shows the on-premises message, so exactly
            // one flag is true.
            ShowOnpremConfiguredMessage = !ShowDemoConfiguredMessage && !ShowOnlineConfiguredMessage;
        }

        private async Task ConfirmConnectionSettings()
        {
            // Saving completes before any navigation starts.
            await AppSettings.SaveConnectionSettings();

            // On iOS the navigation stack is popped to its root first without animation; on all
            // platforms the modal navigation is then closed with animation.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                await CoreMethods.PopToRoot(false);
            }
            await CoreMethods.PopModalNavigationService(true);
        }

        public async Task GoBack()
        {
            await CoreMethods.PopPageModel(modal: false, animate: true);
        }
    }
}
