/*
 * Page code-behind that builds its XAML view, applies the iPhone X border setup, attaches a
 * DocumentSideMenu on the right, toggles that menu from a button, and reruns the border setup
 * whenever QuantityPanel shows or hides.
 */
using System.ComponentModel;
using SlideOverKit;
using Warehouse.ViewModels.OutboundTransfer;
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Pages.Common;
using Warehouse.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.Models.LicensePlates;
using Warehouse.Models;

namespace Warehouse.Pages.OutboundTransfer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutboundTransferDetailsPage : MenuContainerPage
    {
        public OutboundTransferDetailsPage()
        {
            InitializeComponent();

            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<DocumentSideMenu>();
            // This must come after InitializeComponent, which assigns QuantityPanel.
            QuantityPanel.PropertyChanged += OnQuantityPanelPropertyChanged;
        }

        public void OnShowMenuButtonClicked(object sender, System.EventArgs args)
        {
            // Checking IsShown makes repeated clicks alternate between showing and hiding the
            // menu.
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
