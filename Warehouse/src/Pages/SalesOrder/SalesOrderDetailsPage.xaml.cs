/*
 * Toggles a right-side document menu from a button and re-runs the iPhone X border setup when the
 * quantity panel is shown or hidden.
 */
using System;
using System.ComponentModel;
using Plugin.Connectivity;
using SlideOverKit;
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Warehouse.ViewModels.SalesOrder;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.SalesOrder
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class SalesOrderDetailsPage : MenuContainerPage
    {
        public SalesOrderDetailsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<DocumentSideMenu>();
            // The constructor subscribes to the panel after InitializeComponent, so the border
            // setup follows later visibility changes.
            QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            // SlideMenu.IsShown decides whether the click hides or shows the menu.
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
            // Other property notifications from the panel are ignored.
            if (evt.PropertyName == "IsVisible")
            {
                this.SetupIPhoneXBorders(false);
            }
        }
    }
}
