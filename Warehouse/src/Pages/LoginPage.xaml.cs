using Warehouse.Helpers;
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
            // Small layouts keep the default look; the theme is set before InitializeComponent
            // builds the markup.
            if (App.CurrentAppLayout != AppLayout.Small)
                this.SetMaterialTheme();

            InitializeComponent();
            // Runs after InitializeComponent, once the layout exists.
            this.SetupIPhoneXBorders(false);

#if !DEBUG
            MainStack.Children.Remove(ReloadButton);
            MainStack.Children.Remove(ClearCredentialsButton);
#endif
        }

        protected override void OnAppearing()
        {
#if DEBUG
            var clearCredentialsVisible = (BindingContext as LoginViewModel)?.ClearCredentialsVisible ?? true;

            ClearCredentialsButton.IsEnabled = clearCredentialsVisible && (BindingContext as LoginViewModel).ControlsEnabled;
            RestoreCredentialsButton.IsEnabled = !clearCredentialsVisible && (BindingContext as LoginViewModel).ControlsEnabled;
#endif
            AcceptLoginButton.IsEnabled = (BindingContext as LoginViewModel).ControlsEnabled;
        }
    }
}
