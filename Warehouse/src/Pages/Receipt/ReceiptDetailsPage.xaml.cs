/*
 * Code-behind for the receipt details page: it builds the XAML layout, adds a right-side document
 * menu that a button toggles, and reruns the iPhone X border setup whenever the quantity panel's
 * visibility changes.
 */
using System;
using System.ComponentModel;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Warehouse.ViewModels.Receipt;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Receipt
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptDetailsPage
    {
        public ReceiptDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders();
            this.SetupRightSideMenu<DocumentSideMenu>();

            // Subscribing after InitializeComponent matters, because named XAML elements such as
            // QuantityPanel are assigned there.
            this.QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            if (this.SlideMenu.IsShown)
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
            // Other property changes are ignored, so the border setup reruns only when the panel
            // is shown or hidden.
            if (evt.PropertyName == nameof(DocumentQuantityPanel.IsVisible))
            {
                this.SetupIPhoneXBorders();
            }
        }
    }
}
