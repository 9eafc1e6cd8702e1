/*
 * Code-behind for the purchase return details page: it sets up the iPhone X borders and a
 * right-side document menu, toggles that menu from a button, and reapplies the borders whenever
 * the quantity panel's visibility changes.
 */
using SlideOverKit;
using System;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.PurchaseReturn
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseReturnDetailsPage : MenuContainerPage
    {
        public PurchaseReturnDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
            // Attaches DocumentSideMenu as the SlideMenu that OnShowMenuButtonClicked opens and
            // closes.
            this.SetupRightSideMenu<DocumentSideMenu>();
            // This must follow InitializeComponent, which creates the XAML-named QuantityPanel.
            this.QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            // The button both opens and closes the menu, depending on whether it is already
            // showing.
            if (SlideMenu.IsShown)
                HideMenu();
            else
                ShowMenu();
        }

        // We need to toggle the border padding when the quantity panel is shown or hidden.
        private void OnQuantityPanelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs evt)
        {
            if (evt.PropertyName == "IsVisible")
                this.SetupIPhoneXBorders(false);
        }
    }
}
