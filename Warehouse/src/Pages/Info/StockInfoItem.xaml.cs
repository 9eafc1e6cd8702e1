/*
 * Backs a Xamarin.Forms view whose layout comes from compiled XAML, adding no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Warehouse.Models;

namespace Warehouse.Pages.Info
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class StockInfoItem : ContentView
	{
		public StockInfoItem ()
		{
			// Builds the XAML-declared content, which must happen before named elements are used.
			InitializeComponent ();
		}
	}
}
