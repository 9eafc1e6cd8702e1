/*
 * Gates the settings screen behind a password. The view binds Password and OkCommand. Running the
 * command compares the entered text with the stored settings password. On a match it navigates on
 * to the settings page model; otherwise it sets ErrorMessage, which also drives ErrorLabelVisible.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using FreshMvvm;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Settings
{
    public class LoginSettingsViewModel : FreshBasePageModel
    {
        string _password;
        public string Password
        {
            get => _password;
            set
            {
                // Ordinal comparison, so a change in letter case alone still counts as a new value
                // and raises a notification.
                if (string.Equals(_password, value, StringComparison.Ordinal)) return;
                _password = value;
                RaisePropertyChanged(nameof(Password));
            }
        }
        
        string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
                _errorMessage = value;
                RaisePropertyChanged(nameof(ErrorLabelVisible));
                RaisePropertyChanged(nameof(ErrorMessage));
                // Visibility follows the message: null or empty hides the label, and any other
                // text shows it.
                ErrorLabelVisible = !string.IsNullOrEmpty(_errorMessage);
            }
        }
        
        bool _errorLabelVisible;
        public bool ErrorLabelVisible
        {
            get => _errorLabelVisible;
            set
            {
                if (_errorLabelVisible == value) return;
                _errorLabelVisible = value;
                RaisePropertyChanged(nameof(ErrorLabelVisible));
            }
        }
        
        ICommand _okCommand;
        public ICommand OkCommand
        {
            get => _okCommand;
            set
            {
                if (Equals(_okCommand, value)) return;
                _okCommand = value;
                RaisePropertyChanged("OkCommand");
            }
        }

        public LoginSettingsViewModel()
        {
            OkCommand = new Command(() => { GoToSettings(); });
        }

        async Task GoToSettings()
        {
            string enteredPassword = Password;
            string correctPassword = await AppSettings.GetSettingsPassword();
            
            // Exact, case-sensitive string equality; an unset password only matches if the stored
            // one is also null.
            if (enteredPassword == correctPassword)
            {
                ErrorMessage = null;
                await CoreMethods.PushPageModel<SettingsViewModel>(true);
                // Pushing first and then removing the current page leaves settings in the stack
                // without this login page beneath it, so going back does not return to the
                // password prompt.
                CoreMethods.RemoveFromNavigation();
            }
            else
                ErrorMessage = Resources.WarehouseStrings.IncorrectSettingsPassword;
        }

    }
}
