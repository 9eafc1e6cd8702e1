/*
 * Defines a slide-out menu view on SlideOverKit's SlideMenuView, with its layout built from XAML
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using SlideOverKit;
using Warehouse.Controls;
using Warehouse.ViewModels;

namespace Warehouse.Pages.AdHocMovements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SideMenu : SlideMenuView
    {
        public SideMenu()
        {
            // Builds the XAML-declared elements, so code that uses named elements must run after
            // this call.
            InitializeComponent();
        }
    }
}
