/*
 * Purchase return list screen, taken unchanged from the generic document list view model.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.PurchaseReturn
{
	public class PurchaseReturnListViewModel : DocumentListBaseViewModel<PurchaseReturnHeader, PurchaseReturnLine>
	{
	}
}
