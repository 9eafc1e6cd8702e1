/*
 * Builds the put-away details page with a right-side document menu toggled from a button, and
 * reapplies the iPhone X border setup whenever the quantity panel's visibility changes.
 */
using System;
using SlideOverKit;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Pages.Common;
using Warehouse.ViewModels.PutAway;
using Warehouse.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.ViewModels;
using System.ComponentModel;

namespace Warehouse.Pages.PutAway
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PutAwayDetailsPage : MenuContainerPage
    {
        public PutAwayDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<DocumentSideMenu>();
            // This subscription lets the border setup from the line above run again after the
            // quantity panel is shown or hidden.
            QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            // The current IsShown state decides whether the menu is hidden or shown.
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
            // Changes to any other panel property are ignored.
            if (evt.PropertyName == nameof(QuantityPanel.IsVisible))
            {
                this.SetupIPhoneXBorders(false);
            }
        }
    }
}
