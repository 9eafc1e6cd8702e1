/*
 * Shows the warehouse documents assigned to the current user at the active location, either as one
 * sorted list or grouped by document type. UpdateAssignedDocuments reads them from the local Realm
 * store for each document type the location enables. RefreshFromServer first downloads those types
 * in parallel and then rebuilds both lists; when a download fails, it flags that cached data is
 * shown. Picking a document opens its details and clears the selection again. The sort mode
 * toggles between the two views and is kept in AppSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Tasks
{
    public class TasksViewModel : WarehouseBaseViewModel
    {
        /// <summary>
        /// Stored in AppSettings as its int value, so the member order fixes what a saved setting
        /// means.
        /// </summary>
        public enum SortType
        {
            AssignedOrder,
            GroupedByDocumentType,
        }
        
        List<IDocumentHeader> _assignedDocuments;
        public List<IDocumentHeader> AssignedDocuments
        {
            get => _assignedDocuments;
            set
            {
                if (Equals(AssignedDocuments, value)) return;
                _assignedDocuments = value;
                RaisePropertyChanged(nameof(AssignedDocuments));
            }
        }
        
        /// <summary>
        /// Each group key is the plural display name of a document type, holding that type's
        /// documents in task order.
        /// </summary>
        List<IGrouping<string, IDocumentHeader>> _groupedWarehouseDocs;
        public List<IGrouping<string, IDocumentHeader>> GroupedWarehouseDocs
        {
            get => _groupedWarehouseDocs;
            set
            {
                if (Equals(GroupedWarehouseDocs, value)) return;
                _groupedWarehouseDocs = value;
                RaisePropertyChanged(nameof(GroupedWarehouseDocs));
            }
        }

        ICommand _sortCommand;
        public ICommand SortCommand
        {
            get => _sortCommand;
            set
            {
                if (Equals(_sortCommand, value)) return;
                _sortCommand = value;
                RaisePropertyChanged("SortCommand");
            }
        }
        
        SortType _selectedSorting;
        public SortType SelectedSorting
        {
            get => _selectedSorting;
            set
            {
                if (_selectedSorting == value) return;
			
                _selectedSorting = value;
                // ShowGroupedList and ShowPlainList are computed from this value, so they get
                // change notifications here too.
                RaisePropertyChanged("ShowGroupedList");
                RaisePropertyChanged("ShowPlainList");
                RaisePropertyChanged(nameof(SelectedSorting));
            }
        }
        
        ICommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get => _refreshCommand;
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;
                RaisePropertyChanged("RefreshCommand");
            }
        }

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// True after a failed server refresh, when the lists still hold what the local store had
        /// before it.
        /// </summary>
        bool _showingCachedData;
        public bool ShowingCachedData
        {
            get => _showingCachedData;
            set
            {
                if (_showingCachedData == value) return;
                _showingCachedData = value;
                RaisePropertyChanged(nameof(ShowingCachedData));
            }
        }

        /// <summary>
        /// Holds the exception message of the last failed refresh; it is shown only when
        /// ShowConnectionErrorMessageCommand runs.
        /// </summary>
        string _connectionErrorMessage;
        public string ConnectionErrorMessage
        {
            get => _connectionErrorMessage;
            set
            {
                if (string.Equals(_connectionErrorMessage, value, StringComparison.Ordinal)) return;
                _connectionErrorMessage = value;
                RaisePropertyChanged(nameof(ConnectionErrorMessage));
            }
        }

        ICommand _showConnectionErrorMessageCommand;
        public ICommand ShowConnectionErrorMessageCommand
        {
            get => _showConnectionErrorMessageCommand;
            set
            {
                if (Equals(_showConnectionErrorMessageCommand, value)) return;
                _showConnectionErrorMessageCommand = value;
                RaisePropertyChanged("ShowConnectionErrorMessageCommand");
            }
        }


        public bool ShowGroupedList => SelectedSorting == SortType.GroupedByDocumentType;
        public bool ShowPlainList => SelectedSorting == SortType.AssignedOrder;


        IDocumentHeader _selectedDocument;
        public IDocumentHeader SelectedDocument
        {
            get => _selectedDocument;
            set
            {
                if (Equals(_selectedDocument, value)) return;
                _selectedDocument = value;
                RaisePropertyChanged(nameof(SelectedDocument));
                // Selecting opens the details right away; ShowDetailsForSelectedDocument later
                // sets this back to null, which re-enters the setter and returns early on the null
                // check.
                ShowDetailsForSelectedDocument();
            }
        }


        public TasksViewModel()
        {
            SortCommand = new Command(OnToggleOrder);
            // Pull-to-refresh passes false, so the view's refresh spinner is used instead of the
            // loading dialog.
            RefreshCommand = new Command(() => { RefreshFromServer(false); });
            ShowConnectionErrorMessageCommand = new Command(ShowConnectionErrorMessage);

            // Restores the last sort mode; if it equals the default AssignedOrder, the setter
            // returns early without notifying.
            SelectedSorting = (SortType)AppSettings.SelectedSortingTasks;

            // Only local data is shown at construction; no server download happens here.
            UpdateAssignedDocuments();
        }
	    
        public void OnToggleOrder()
        {
            SelectedSorting = SelectedSorting == SortType.AssignedOrder ? 
                SortType.GroupedByDocumentType : 
                SortType.AssignedOrder;

            // Saved right after the flip so the next TasksViewModel starts in the same mode.
            AppSettings.SelectedSortingTasks = (int)SelectedSorting;
        }

        public void UpdateAssignedDocuments()
        {
            var list = new List<IDocumentHeader>();
            AddAssignedDocuments<ReceiptHeader>(list, ActiveLocation.ReceiptsEnabled);
            AddAssignedDocuments<PutAwayHeader>(list, ActiveLocation.PutawayEnabled);
            AddAssignedDocuments<PickHeader>(list, ActiveLocation.PickingEnabled);
            AddAssignedDocuments<MovementHeader>(list, ActiveLocation.MovActivitiesEnabled);
            AddAssignedDocuments<ShipmentHeader>(list, ActiveLocation.ShipmentsEnabled);
            AddAssignedDocuments<SalesOrderHeader>(list, ActiveLocation.SalesOrdersEnabled);
            AddAssignedDocuments<SalesReturnHeader>(list, ActiveLocation.SalesReturnsEnabled);
            AddAssignedDocuments<PurchaseOrderHeader>(list, ActiveLocation.PurchaseOrdersEnabled);
            AddAssignedDocuments<PurchaseReturnHeader>(list, ActiveLocation.PurchaseReturnsEnabled);
            AddAssignedDocuments<InboundTransferHeader>(list, ActiveLocation.InboundTransfersEnabled);
            AddAssignedDocuments<OutboundTransferHeader>(list, ActiveLocation.OutboundTransfersEnabled);

            // Plain order is by Sorting, then AssignedOn, then No. For example, two documents with
            // equal Sorting appear earliest-assigned first, and only a tie on both falls back to
            // the document number.
            AssignedDocuments = list.OrderBy(dc => dc.Sorting).ThenBy(dc => dc.AssignedOn).ThenBy(dc => dc.No).ToList();
            // Ordering by the plural name before grouping makes the groups come out sorted by that
            // name, since GroupBy keeps first-appearance order. It also keeps each group's
            // documents in the same order as the plain list.
            GroupedWarehouseDocs = list
                .OrderBy(dc => dc.DocType.GetPluralString()).ThenBy(dc => dc.Sorting)
                .ThenBy(dc => dc.AssignedOn).ThenBy(dc => dc.No)
                .GroupBy(dc => dc.DocType.GetPluralString()).ToList();
        }
        

        void AddAssignedDocuments<T>(List<IDocumentHeader> list, bool condition)
            where T : Realms.RealmObject, IDocumentHeader
        {
            // A disabled document type adds nothing. Otherwise the Realm query is filtered by the
            // user id and active location code from AppSettings and copied into a list.
            if(condition) list.AddRange(
                _realm.All<T>().Where(dc =>
                    dc.AssignedUserId == AppSettings.ConnectionSettings.UserId &&
                    dc.LocationCode == AppSettings.ActiveLocationCode).ToList());
        }

        async System.Threading.Tasks.Task RefreshFromServer(bool showLoadingIndicator)
        {
            // Cleared first; it is set again only if this attempt fails.
            ShowingCachedData = false;
            
            if (showLoadingIndicator)
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);

            // Exactly one indicator is used: the loading dialog when showLoadingIndicator is true,
            // otherwise IsRefreshing for the list's own spinner.
            IsRefreshing = !showLoadingIndicator;
            
            try
            {
                var tasks = new List<System.Threading.Tasks.Task>();
                
                if(ActiveLocation.ReceiptsEnabled)
                    tasks.Add(_services.DownloadDocuments<ReceiptHeader>(true, false, false));
                if(ActiveLocation.ShipmentsEnabled)
                    tasks.Add(_services.DownloadDocuments<ShipmentHeader>(true, false, false));
                if(ActiveLocation.PickingEnabled)
                    tasks.Add(_services.DownloadDocuments<PickHeader>(true, false, false));
                if(ActiveLocation.PutawayEnabled)
                    tasks.Add(_services.DownloadDocuments<PutAwayHeader>(true, false, false));
                if(ActiveLocation.MovActivitiesEnabled)
                    tasks.Add(_services.DownloadDocuments<MovementHeader>(true, false, false));
                if(ActiveLocation.SalesOrdersEnabled)
                    tasks.Add(_services.DownloadDocuments<SalesOrderHeader>(true, false, false));
                if(ActiveLocation.SalesReturnsEnabled)
                    tasks.Add(_services.DownloadDocuments<SalesReturnHeader>(true, false, false));
                if(ActiveLocation.PurchaseOrdersEnabled)
                    tasks.Add(_services.DownloadDocuments<PurchaseOrderHeader>(true, false, false));
                if(ActiveLocation.PurchaseReturnsEnabled)
                    tasks.Add(_services.DownloadDocuments<PurchaseReturnHeader>(true, false, false));
                if(ActiveLocation.InboundTransfersEnabled)
                    tasks.Add(_services.DownloadDocuments<InboundTransferHeader>(true, false, false));
                if(ActiveLocation.OutboundTransfersEnabled)
                    tasks.Add(_services.DownloadDocuments<OutboundTransferHeader>(true, false, false));
                
                // Downloads for all enabled types run at once; if any fails, WhenAll throws and
                // the catch below runs, skipping UpdateAssignedDocuments.
                await System.Threading.Tasks.Task.WhenAll(tasks);
                
                UpdateAssignedDocuments();
            }
            catch (Exception e)
            {
                ShowingCachedData = true;
                ConnectionErrorMessage = e.Message;
            }

            // Both indicators are reset after success or failure, since the catch does not
            // rethrow.
            IsRefreshing = false;
            
            if (showLoadingIndicator)
                UserDialogs.Instance.HideLoading();
        }


        void ShowConnectionErrorMessage()
        {
            // The alert is started without awaiting it, so the command returns as soon as the
            // dialog is requested.
            UserDialogs.Instance.AlertAsync(ConnectionErrorMessage, WarehouseStrings.Error, WarehouseStrings.Accept);
        }

        public override void ReverseInit(object returnedData)
        {
            // Each ReverseInit call reloads from the server with the blocking loading dialog
            // rather than the pull-to-refresh spinner.
            RefreshFromServer(true);
        }

        public async System.Threading.Tasks.Task ShowDetailsForSelectedDocument()
        {
            if (SelectedDocument == null) return;
            
            // Awaiting ShowDetailsFor before clearing keeps the selection set until that call
            // completes. Clearing afterwards lets the same document be picked again, which the
            // setter's equality check would otherwise ignore.
            await ShowDetailsFor(SelectedDocument);
            
            SelectedDocument = null;
        }
    }
}
