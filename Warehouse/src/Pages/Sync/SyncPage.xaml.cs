/*
 * Code-behind for a sync page: the constructor builds the page from its compiled XAML, then hands
 * the page to a shared border-setup helper with false.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Warehouse.Controls;
using Warehouse.Services.Sync;
using Warehouse.ViewModels.Sync;

namespace Warehouse.Pages.Sync
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncPage : ContentPage
    {
        public SyncPage()
        {
            InitializeComponent();

            Helpers.ContentPageExtension.SetupIPhoneXBorders(this, false);
        }
    }
}
