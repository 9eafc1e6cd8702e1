/*
 * Builds the page from its XAML layout, then applies the helper's iPhone X border setup.
 */
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.ViewModels.Receipt;
using Xamarin.Forms;

namespace Warehouse.Pages.Receipt
{
	public partial class ReceiptListPage : ContentPage
	{
		public ReceiptListPage()
		{
			InitializeComponent();

			// Called after InitializeComponent, so the XAML-defined content already exists.
			this.SetupIPhoneXBorders(false);
		}
	}
}
