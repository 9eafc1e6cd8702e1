/*
 * Lists the empty-state kinds that a document list can report.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    public enum EmptyListType
    {
        Default,
        ScanToStart,
        SelectedFilters,
        NoAssignedDocuments
    }
}
