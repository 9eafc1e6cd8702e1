/*
 * Code-behind for a purchase order details page: it attaches a right-side document menu, toggles
 * it from a button, and reruns the iPhone X border setup when the quantity panel shows or hides.
 */
using System.ComponentModel;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.PurchaseOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseOrderDetailsPage
    {
        public PurchaseOrderDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<DocumentSideMenu>();
            // Subscribed after the constructor's border setup, so later visibility changes trigger
            // it again.
            QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, System.EventArgs args)
        {
            // Uses the menu's current state, so one button both opens and closes it.
            if (SlideMenu.IsShown)
            {
                HideMenu();
            }
            else
            {
                ShowMenu();
            }
        }

        private void OnQuantityPanelPropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            // Other quantity panel property changes are ignored.
            if (evt.PropertyName == nameof(QuantityPanel.IsVisible))
            {
                this.SetupIPhoneXBorders(false);
            }
        }
    }
}
