/*
 * Builds the inventory screen, applies iPhone X border setup, attaches a right-side slide-over
 * menu, and lets a button click toggle that menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Warehouse.Helpers;
using SlideOverKit;

namespace Warehouse.Pages.Inventory
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InventoryPage : MenuContainerPage
	{
		public InventoryPage()
		{
			InitializeComponent();
			ContentPageExtension.SetupIPhoneXBorders(this, false);
            MenuContainerPageExtension.SetupRightSideMenu<SideMenu>(this);
		}

		public void OnShowMenuButtonClicked(object sender, EventArgs args)
		{
            // Checks the current visibility so that each click flips it, hiding a shown menu and
            // showing a hidden one.
            if (SlideMenu.IsShown)
            {
                HideMenu();
			}
			else
			{
                ShowMenu();
			}
		}

	}
}
