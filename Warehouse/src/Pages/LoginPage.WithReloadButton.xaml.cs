using Warehouse.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public LoginPage()
        {
            InitializeComponent();

#if !DEBUG
            MainStack.Children.Remove(ReloadButton);
            MainStack.Children.Remove(ClearCredentialsButton);
#endif
        }

        protected override void OnAppearing()
        {
#if DEBUG
            var check = (BindingContext as LoginViewModel)?.ClearCredentialsVisible ?? true;

            ClearCredentialsButton.IsEnabled = check && (BindingContext as LoginViewModel).ControlsEnabled;
            RestoreCredentialsButton.IsEnabled = !check && (BindingContext as LoginViewModel).ControlsEnabled;
#endif
            ReloadButton.IsEnabled = (BindingContext as LoginViewModel)?.ReloadVisible == true && (BindingContext as LoginViewModel).ControlsEnabled;
            AcceptLoginButton.IsEnabled = (BindingContext as LoginViewModel).ControlsEnabled;
        }
    }
}
