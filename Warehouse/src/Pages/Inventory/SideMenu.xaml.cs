/*
 * A slide-out menu view whose markup is compiled from XAML; its constructor only loads that
 * markup.
 */
using FreshMvvm;
using SlideOverKit;
using Warehouse.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Warehouse.ViewModels.Inventory;
using Warehouse.Models;
using Plugin.Connectivity;
using Warehouse.Controls;

namespace Warehouse.Pages.Inventory
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class SideMenu : SlideMenuView
  {
    public SideMenu()
    {
      // Builds the controls declared in the XAML; without this call the menu would be empty.
      InitializeComponent ();
    }
  }
}
