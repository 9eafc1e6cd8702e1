/*
 * A side menu panel built on SlideOverKit's SlideMenuView, with its layout compiled from XAML at
 * build time.
 */
using SlideOverKit;

using Warehouse.ViewModels.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentSideMenu : SlideMenuView
    {
        public DocumentSideMenu()
        {
            // Builds the XAML-defined children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
