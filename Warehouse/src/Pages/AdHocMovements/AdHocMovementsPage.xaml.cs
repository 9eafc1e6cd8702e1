/*
 * Page that loads its XAML layout, applies the iPhone X border setup, attaches a right-side
 * slide-over menu of type SideMenu, and opens or closes that menu from one button handler.
 */
using System;
using SlideOverKit;
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Pages.Common;
using Warehouse.ViewModels.AdHocMovements;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.AdHocMovements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdHocMovementsPage : MenuContainerPage
    {
        public AdHocMovementsPage()
        {
            InitializeComponent();
            this.SetupIPhoneXBorders(false);
            this.SetupRightSideMenu<SideMenu>();
        }

        public void OnShowMenuButtonClicked(object sender, EventArgs args)
        {
            // The menu's current shown state picks the action, so the same button both opens and
            // closes it.
            if (SlideMenu.IsShown)
                HideMenu();
            else
                ShowMenu();
        }
    }
}
