/*
 * Builds a details page with a right-side document menu that a button toggles, and reapplies the
 * iPhone X border setup whenever the quantity panel's visibility changes.
 */
using System;
using System.ComponentModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Warehouse.Helpers;

using Warehouse.Controls;

using Warehouse.Pages.Common;

using Warehouse.ViewModels.InboundTransfer;

namespace Warehouse.Pages.InboundTransfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InboundTransferDetailsPage : SlideOverKit.MenuContainerPage
    {
        public InboundTransferDetailsPage()
        {
            // Must run before the subscription below, because QuantityPanel comes from the XAML
            // loaded here.
            InitializeComponent();

            this.SetupIPhoneXBorders(false);

            this.SetupRightSideMenu<DocumentSideMenu>();

            QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        #region Event Handlers

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            // Checks the current shown state, so repeated clicks alternate between opening and
            // closing.
            if (SlideMenu.IsShown)
                HideMenu();
            else
                ShowMenu();
        }

        private void OnQuantityPanelPropertyChanged(object sender, PropertyChangedEventArgs evt)
        {
            // Other property changes on the panel are ignored.
            if (evt.PropertyName == nameof(DocumentQuantityPanel.IsVisible))
                this.SetupIPhoneXBorders(false);
        }
        #endregion
    }
}
