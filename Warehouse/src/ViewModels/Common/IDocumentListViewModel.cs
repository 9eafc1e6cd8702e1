/*
 * Contract for a document list page. It exposes settable commands for search, refresh, lock,
 * filter and showing a connection error, along with the refreshing and cached-data flags, the
 * empty-list kind, the filter label, and the list of headers with its selected entry.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Pages.Common;

namespace Warehouse.ViewModels.Common
{
    public interface IDocumentListViewModel
    {
        ICommand SearchCommand { get; set; }

        ICommand RefreshCommand { get; set; }

        ICommand LockCommand { get; set; }

        ICommand FilterCommand { get; set; }

        ICommand ShowConnectionErrorMessageCommand { get; set; }

        string SelectedFilterLabel { get; }

        EmptyListType EmptyListType { get; set; }

        bool IsRefreshing { get; set; }

        bool ShowingCachedData { get; }

        /// <summary>
        /// Get-only list of headers, so a page reads this property again to see a new list rather
        /// than assigning one.
        /// </summary>
        List<IDocumentHeader> DocumentList { get; }

        IDocumentHeader SelectedDocument { get; set; }
    }
}
