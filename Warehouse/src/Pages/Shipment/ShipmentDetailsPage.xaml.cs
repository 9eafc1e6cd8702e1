/*
 * Shipment details page with a right-side DocumentSideMenu that one button toggles, and iPhone X
 * border setup that is reapplied whenever the quantity panel appears or disappears.
 */
using SlideOverKit;
using System;
using System.ComponentModel;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Shipment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShipmentDetailsPage : MenuContainerPage
    {
        public ShipmentDetailsPage()
        {
            InitializeComponent();

            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<DocumentSideMenu>();

            // Subscribing after InitializeComponent is required because QuantityPanel only exists
            // once the XAML has loaded.
            this.QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            // Reading IsShown makes one button both open and close the menu.
            if (this.SlideMenu.IsShown)
            {
                this.HideMenu();
            }
            else
            {
                this.ShowMenu();
            }
        }

        private void OnQuantityPanelPropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            // Every other property change is ignored, so borders are recomputed only on visibility
            // changes.
            if (evt.PropertyName == nameof(View.IsVisible))
            {
                this.SetupIPhoneXBorders(false);
            }
        }
    }
}
