/*
 * Put-away list screen, taken unchanged from the generic document list view model.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.PutAway
{
	public class PutAwayListViewModel : DocumentListBaseViewModel<PutAwayHeader, PutAwayLine>
	{
	}
}
