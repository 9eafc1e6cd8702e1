/*
 * Purchase return header details screen, taken unchanged from the generic header details view
 * model.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.PurchaseReturn
{
	public class PurchaseReturnHeaderDetailsViewModel : DocumentHeaderDetailsBaseViewModel<PurchaseReturnHeader, PurchaseReturnLine>
	{
	}
}
