/*
 * Partial page class whose constructor loads its compiled XAML layout, then calls the shared
 * iPhone X border setup with false.
 */
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Settings.ConnectionWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompanyPage
    {
        public CompanyPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
        }
    }
}
