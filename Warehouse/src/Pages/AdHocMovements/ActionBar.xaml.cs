/*
 * Code-behind for a Xamarin.Forms view whose content is declared in XAML.
 */
namespace Warehouse.Pages.AdHocMovements
{
    public partial class ActionBar : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// InitializeComponent builds the XAML-declared children; without it the view stays empty.
        /// </summary>
        public ActionBar () { InitializeComponent (); }
    }
}
