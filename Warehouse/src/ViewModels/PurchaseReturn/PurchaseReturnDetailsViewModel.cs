/*
 * Purchase return details screen: reuses the generic document details behaviour for purchase
 * return headers and lines, with its own sort order kept in app settings, its own printing
 * options, a header-details page to navigate to, and no bin restriction.
 */
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using System.Threading.Tasks;

namespace Warehouse.ViewModels.PurchaseReturn
{
	public class PurchaseReturnDetailsViewModel : DocumentDetailsBaseViewModel<PurchaseReturnHeader, PurchaseReturnLine>
	{
		public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingPurchaseReturns; set => AppSettings.SelectedSortingPurchaseReturns = (int)value; }

		public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.PurchaseReturnHeader;

		public override LinePrintingOptions LinePrintingOptions => PrintingOptions.PurchaseReturnLine;

		public PurchaseReturnDetailsViewModel()
		{
		}

		protected override async Task GoToHeaderDetails()
		{
			NavigationInProcess = true;
			await GoToPage<PurchaseReturnHeaderDetailsViewModel>(SelectedDocument);
			NavigationInProcess = false;
		}

		/// <summary>
		/// Every bin is accepted for purchase return lines, so no error is ever shown here.
		/// </summary>
		protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
		{
			return true;
		}
	}
}
