/*
 * Lists the documents of one header type for the active location. The list is read from the local
 * Realm database, filtered by search text and optionally by assigned user, and sorted by Id.
 * Construction wires the bound commands, restores the filter choice from AppSettings, fills the
 * list from local data at once, and then starts a server download whose success rebuilds the list.
 * RefreshList rebuilds DocumentList and, through UpdateEmptyListType, the empty-list state;
 * search, filter toggling and downloads all end in it. Picking a document or scanning its barcode
 * opens its details through ShowDetailsFor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Pages.Common;
using Warehouse.Services.Sync;
using Warehouse.ViewModels.Common;
using Xamarin.Forms;
using Warehouse.Resources;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.ViewModels
{
    public abstract class DocumentListBaseViewModel<HDR, LN> : WarehouseBaseViewModel, IDocumentListViewModel
        where LN : RealmObject, IDocumentLine, new()
        where HDR : RealmObject, IDocumentHeader, new()
    {
        /// <summary>
        /// One helper per view model instance; it cleans up local document data before a download
        /// and locks or unlocks a header.
        /// </summary>
        protected readonly DocumentHelper<HDR, LN> _docHelper = new DocumentHelper<HDR, LN>();
        private IDocumentHeader _selectedDocument;

        public enum FilterType
        {
            All,
            Assigned
        }

        FilterType selectedFilter;
        public FilterType SelectedFilter
        {
            get => selectedFilter;
            set
            {
                if (EqualityComparer<FilterType>.Default.Equals(SelectedFilter, value))
                    return;
                selectedFilter = value;
                // SelectedFilterLabel has no setter and is derived from SelectedFilter, so it has
                // to be raised here for a bound label to follow the filter.
                RaisePropertyChanged("SelectedFilterLabel");
                RaisePropertyChanged("SelectedFilter");
            }
        }

        public string SelectedFilterLabel
        {
            get
            {
                switch (SelectedFilter)
                {
                    case FilterType.All:
                        return WarehouseStrings.All;
                    case FilterType.Assigned:
                        return WarehouseStrings.Assigned;
                    default:
                        return "";
                }
            }
        }

        private string _searchText;

        public string SearchText
        {
            get => _searchText;
            set
            {
                if (string.Equals(_searchText, value, System.StringComparison.Ordinal))
                    return;
                _searchText = value;
                RaisePropertyChanged("SearchText");

                // Clearing the search brings back the full list at once, while a non-empty search
                // only takes effect when SearchCommand runs RefreshList.
                if (string.IsNullOrEmpty(value))
                    RefreshList();
            }
        }

        private ICommand searchCommand;
        public ICommand SearchCommand
        {
            get => searchCommand;
            set
            {
                if (object.Equals(searchCommand, value))
                    return;
                searchCommand = value;
                RaisePropertyChanged("SearchCommand");
            }
        }

        private ICommand barcodeCommand;
        public ICommand BarcodeCommand
        {
            get => barcodeCommand;
            set
            {
                if (object.Equals(barcodeCommand, value))
                    return;
                barcodeCommand = value;
                RaisePropertyChanged("BarcodeCommand");
            }
        }

        private ICommand refreshCommand;
        public ICommand RefreshCommand
        {
            get => refreshCommand;
            set
            {
                if (object.Equals(refreshCommand, value))
                    return;
                refreshCommand = value;
                RaisePropertyChanged("RefreshCommand");
            }
        }

        private ICommand filterCommand;
        public ICommand FilterCommand
        {
            get => filterCommand;
            set
            {
                if (object.Equals(filterCommand, value))
                    return;
                filterCommand = value;
                RaisePropertyChanged("FilterCommand");
            }
        }

        private ICommand lockCommand;
        public ICommand LockCommand
        {
            get => lockCommand;
            set
            {
                if (object.Equals(lockCommand, value))
                    return;
                lockCommand = value;
                RaisePropertyChanged("LockCommand");
            }
        }

        private ICommand showConnectionErrorMessageCommand;
        public ICommand ShowConnectionErrorMessageCommand
        {
            get => showConnectionErrorMessageCommand;
            set
            {
                if (object.Equals(showConnectionErrorMessageCommand, value))
                    return;
                showConnectionErrorMessageCommand = value;
                RaisePropertyChanged("ShowConnectionErrorMessageCommand");
            }
        }

        private List<IDocumentHeader> documentList;
        public List<IDocumentHeader> DocumentList
        {
            get => documentList;
            private set
            {
                if (object.Equals(DocumentList, value))
                    return;
                documentList = value;
                RaisePropertyChanged("DocumentList");
            }
        }

        public IDocumentHeader SelectedDocument
        {
            get => _selectedDocument;
            set
            {
                if (object.Equals(_selectedDocument, value))
                    return;
                _selectedDocument = value;
                this.RaisePropertyChanged("SelectedDocument");
                // Opening details is started without awaiting. ShowDetailsForSelectedDocument
                // later sets this property back to null, and because the setter ignores equal
                // values, that reset is what lets the same document be picked again.
                ShowDetailsForSelectedDocument();
            }

        }

        private bool isRefreshing;

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                if (isRefreshing == value)
                    return;
                isRefreshing = value;
                this.RaisePropertyChanged("IsRefreshing");
            }
        }

        private bool showingCachedData;

        public bool ShowingCachedData
        {
            get { return showingCachedData; }
            set
            {
                if (showingCachedData == value)
                    return;
                showingCachedData = value;
                RaisePropertyChanged("ShowingCachedData");
            }
        }

        string connectionErrorMessage;

        public string ConnectionErrorMessage
        {
            get => connectionErrorMessage;
            set
            {
                if (string.Equals(connectionErrorMessage, value, System.StringComparison.Ordinal))
                    return;
                connectionErrorMessage = value;
                RaisePropertyChanged("ConnectionErrorMessage");
            }
        }

        private EmptyListType emptyListType;

        public EmptyListType EmptyListType
        {
            get { return emptyListType; }
            set
            {
                if (emptyListType == value)
                    return;
                emptyListType = value;
                RaisePropertyChanged("EmptyListType");
            }
        }

        public DocumentListBaseViewModel()
        {
            // RefreshCommand passes false, so a refresh started from the list uses the
            // IsRefreshing spinner instead of the modal loading dialog.
            SearchCommand = new Command(RefreshList);
            BarcodeCommand = new Command<Barcode>((barcode) => OnBarcodeRead(barcode));
            RefreshCommand = new Command(() => RefreshFromServer(false));
            // The header is cast with as, so a header of another type reaches LockUnlockUser as
            // null.
            LockCommand = new Command<IDocumentHeader>((header) => _docHelper.LockUnlockUser(header as HDR));
            FilterCommand = new Command(OnSelectFilter);
            ShowConnectionErrorMessageCommand = new Command(ShowConnectionErrorMessage);

            if (AppSettings.FilteredByUser) { SelectedFilter = FilterType.Assigned; }
            else { SelectedFilter = FilterType.All; }

            // Local data fills the list before the network answers; RefreshFromServer is not
            // awaited and rebuilds the list again once the download succeeds.
            RefreshList();
            RefreshFromServer(true);
        }

        /// <summary>
        /// Runs when another page returns here and reloads from the server with the loading dialog;
        /// returnedData is ignored.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            RefreshFromServer(true);
        }

        private void ShowConnectionErrorMessage()
        {
            // Shows the message stored by the last failed RefreshFromServer; the returned task is
            // not awaited.
            UserDialogs.Instance.AlertAsync(ConnectionErrorMessage, WarehouseStrings.Error, WarehouseStrings.Accept);
        }

        /// <summary>
        /// With Assigned, keeps only headers whose AssignedUserId is non-empty and equal to the
        /// connection's UserId, so unassigned headers drop out. With All, the query is returned
        /// unchanged.
        /// </summary>
        IQueryable<HDR> SetListFilter(IQueryable<HDR> query)
        {
            if (SelectedFilter == FilterType.Assigned)
            {
                string userId = AppSettings.ConnectionSettings.UserId;
                query = query.Where(so => (!string.IsNullOrEmpty(so.AssignedUserId) && (so.AssignedUserId == userId)));
            }
            return query;
        }

        /// <summary>
        /// Toggles between the two filters and persists the choice. It then rebuilds the list from
        /// local data without contacting the server.
        /// </summary>
        public void OnSelectFilter()
        {
            if (SelectedFilter == FilterType.Assigned)
            {
                SelectedFilter = FilterType.All;
                AppSettings.FilteredByUser = false;
            }
            else
            {
                SelectedFilter = FilterType.Assigned;
                AppSettings.FilteredByUser = true;
            }

            RefreshList();
        }

        public void RefreshList()
        {
            // Every list starts from headers whose LocationCode equals the active location, so
            // documents of other locations never appear.
            var dbDocuments = _realm.All<HDR>()
                            .Where(hdr => (hdr.LocationCode == AppSettings.ActiveLocationCode));

            if (!string.IsNullOrEmpty(SearchText))
            {
                // Search matches a substring anywhere in Id; for example "12" matches both
                // "SO1204" and "TR0120".
                dbDocuments = dbDocuments.Where(hdr => hdr.Id.Contains(SearchText));
            }

            dbDocuments = SetListFilter(dbDocuments);
            // Sorting runs in memory after ToList, using the default string comparison on Id, so
            // "A10" comes before "A2".
            var ordereResult = dbDocuments.ToList().OrderBy(hdr => hdr.Id);

            DocumentList = ordereResult.Cast<IDocumentHeader>().ToList();
            UpdateEmptyListType();
        }

        /// <summary>
        /// Picks the empty-state message and is recomputed after every rebuild, even when the list
        /// has items. Order matters: a location with any documents plus active search text gives
        /// SelectedFilters; otherwise Assigned with no search text gives NoAssignedDocuments;
        /// anything else gives Default. For example, Assigned with search "X9" gives
        /// SelectedFilters at a location holding documents, but Default at an empty location.
        /// </summary>
        void UpdateEmptyListType()
        {
            var dbDocuments = _realm.All<HDR>()
                            .Where(hdr => (hdr.LocationCode == AppSettings.ActiveLocationCode));

            if (dbDocuments.Any() && !string.IsNullOrEmpty(SearchText))
                EmptyListType = EmptyListType.SelectedFilters;
            else if (SelectedFilter == FilterType.Assigned && string.IsNullOrEmpty(this.SearchText))
                EmptyListType = EmptyListType.NoAssignedDocuments;
            else
                EmptyListType = EmptyListType.Default;
        }

        /// <summary>
        /// showLoadingIndicator picks the progress display. True shows the modal loading dialog and
        /// leaves IsRefreshing false; false sets IsRefreshing so only the list spinner shows.
        /// </summary>
        async Task RefreshFromServer(bool showLoadingIndicator)
        {
            ShowingCachedData = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }
            IsRefreshing = !showLoadingIndicator;

            try
            {
                // Local document data is cleaned up before the download, and the list is rebuilt
                // only after both steps succeed.
                await _docHelper.CleanUpDocumentData();
                await _services.DownloadDocuments<HDR>(true, true, false);
                RefreshList();
            }
            catch (System.Exception e)
            {
                // On any failure, the list keeps the local rows already shown. ShowingCachedData
                // and the stored message let the view mark the data as cached and show the error
                // through ShowConnectionErrorMessageCommand.
                ShowingCachedData = true;
                ConnectionErrorMessage = e.Message;
            }

            IsRefreshing = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// On a miss, the scanned value is inserted into the HeaderNotFound message.
        /// </summary>
        async Task OnBarcodeRead(Barcode barcode)
        {
            // A barcode must equal a document number exactly and belong to the active location.
            // The search filter and the Assigned filter are ignored here.
            var header = _realm.All<HDR>().Where(hdr => hdr.LocationCode == AppSettings.ActiveLocationCode && hdr.No == barcode.Value).FirstOrDefault();
            if (header != null)
                await ShowDetailsFor(header);
            else
                AlertHelper.ShowError(string.Format(WarehouseStrings.HeaderNotFound, barcode.Value));
        }

        /// <summary>
        /// Returns at once when the selection is null, which is the case when the setter's own
        /// reset to null calls back in.
        /// </summary>
        public async Task ShowDetailsForSelectedDocument()
        {
            if (SelectedDocument == null)
                return;
            await ShowDetailsFor(SelectedDocument);
            SelectedDocument = null;
        }
    }
}
