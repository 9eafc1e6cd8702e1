/*
 * Code-behind for a Xamarin.Forms view whose content is built from its XAML markup.
 */
using Warehouse.Converters;
using Warehouse.Controls;
using Warehouse.ViewModels.Common;
using Xamarin.Forms;

namespace Warehouse.Pages.Common
{
	public partial class DocumentQuantityPanel : ContentView
	{
		public DocumentQuantityPanel()
		{
			// Creates the XAML-declared elements; named children are usable only after this call.
			InitializeComponent();
		}
	}
}
