/*
 * Code-behind for a pick details page that sets up iPhone X borders, attaches a right-side
 * document menu, toggles that menu from a button, and re-applies the border setup whenever the
 * quantity panel's visibility changes.
 */
using SlideOverKit;
using System.ComponentModel;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Warehouse.Pages.Pick;
using Warehouse.ViewModels.Pick;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Pick
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickDetailsPage : MenuContainerPage
    {
        public PickDetailsPage()
        {
            InitializeComponent();

            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<DocumentSideMenu>();
            // QuantityPanel comes from the XAML, so this subscription must follow
            // InitializeComponent.
            QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, System.EventArgs args)
        {
            // Acts as a toggle between hiding and showing the menu.
            if (SlideMenu.IsShown)
            {
                HideMenu();
                return;
            }

            ShowMenu();
        }

        void OnQuantityPanelPropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            // Every other property change on the panel is ignored.
            if (evt.PropertyName == nameof(QuantityPanel.IsVisible))
            {
                this.SetupIPhoneXBorders(false);
            }
        }
    }
}
