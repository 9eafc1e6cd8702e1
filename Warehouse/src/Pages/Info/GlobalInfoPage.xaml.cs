/*
 * Info page built from its XAML in the constructor; tapping its barcode animation opens the
 * barcode toolbar item.
 */
using System;
using Xamarin.Forms;
using Warehouse.Helpers;
namespace Warehouse.Pages.Info
{
    public partial class GlobalInfoPage : ContentPage
    {
        public GlobalInfoPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML-defined content already exists when the
            // border setup is applied.
            this.SetupIPhoneXBorders(false);
        }
        
        private void BarcodeAnimation_Tapped(object sender, EventArgs e)
        {
            BarcodeToolbarItem.Open ();
        }
    }
}
