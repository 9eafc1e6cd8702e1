/*
 * Code-behind for a XAML content page whose constructor just builds the layout declared in its
 * compiled markup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Warehouse.ViewModels.Info;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Info
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemInfoStockSubpage : ContentPage
	{
		public ItemInfoStockSubpage()
		{
			// Must run before any element named in the XAML is accessed.
			InitializeComponent();
		}
	}
}
