/*
 * Builds the tasks page from compiled XAML, then calls a Warehouse.Helpers border-setup helper
 * with false.
 */
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TasksPage : ContentPage
    {
        public TasksPage()
        {
            // Loads the compiled XAML; must run before code touches XAML-defined elements.
            InitializeComponent();

            ThisPage.SetupIPhoneXBorders(false);
        }
    }
}
