/*
 * Runs a screen for ad hoc stock movements, where a line is opened when stock is taken from a bin
 * and completed once the same quantity is placed in another bin or license plate. Scans enter
 * through OnBarcodeReceived, which tries a bin, then a license plate, then an item, and sets
 * SelectedBin, SelectedLicensePlate and SelectedLine. Quantities typed or scanned go through
 * SelectedQuantity and SetSelectedLineQuantity, which cap them by MaxQuantity and write them to
 * the local Realm. RefreshList cleans, splits and merges lines in Realm before it rebuilds
 * Movements using the current filter, sort order and take/place mode. SendToServer only proceeds
 * when every line of the active location is completed; it sends the static DeletedLines list and
 * the modified lines, then downloads again.
 */
using MvvmHelpers;
using Realms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Controls;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.LicensePlates;
using Warehouse.Pages.Common;
using Warehouse.Resources;
using Warehouse.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Warehouse.ViewModels.AdHocMovements
{
    public class AdHocMovementsViewModel : WarehouseBaseViewModel
    {
        #region Declarations

        ICommand _barcodeCommand;
        ICommand _sendToServerCommand;
        /// <summary>
        /// Starts as an empty collection so bindings have a list to show before the first refresh
        /// finishes.
        /// </summary>
        ObservableCollection<AdHocMovement> _Movements = new ObservableCollection<AdHocMovement>();
        ICommand _goToBinContentsCommand;
        Bin _selectedBin;
        LicensePlate _selectedLicensePlate;
        AdHocMovement _selectedLine;
        ICommand _refreshCommand;
        bool _isRefreshing;
        QuantityPanelActionType _selectedAction;
        ICommand _deleteLineCommand;
        ICommand _deleteSelectedLineCommand;
        ICommand _goToItemInfoCommand;
        ICommand _goToSettingsCommand;
        ICommand _goToSelectedItemInfoCommand;
        string _maxQuantityReachedMessage;
        ICommand _sortCommand;
        ICommand _filterCommand;
        OrderType _selectedSorting;
        FilterType _selectedFilter;
        /// <summary>
        /// Until lines exist for the location, the empty list prompts the user to scan; RefreshList
        /// switches this to SelectedFilters once any line exists.
        /// </summary>
        EmptyListType _emptyListType = EmptyListType.ScanToStart;

        public ICommand BarcodeCommand
        {
            get
            {
                return _barcodeCommand;
            }
            set
            {
                if (object.Equals(_barcodeCommand, value))
                    return;

                _barcodeCommand = value;
                RaisePropertyChanged("BarcodeCommand");
            }
        }

        public ICommand SendToServerCommand
        {
            get
            {
                return _sendToServerCommand;
            }
            set
            {
                if (object.Equals(_sendToServerCommand, value))
                    return;

                _sendToServerCommand = value;
                RaisePropertyChanged("SendToServerCommand");
            }
        }

        public ObservableCollection<AdHocMovement> Movements
        {
            get
            {
                return _Movements;
            }
            set
            {
                // The comparison reads the current value through the getter, so assigning the same
                // collection instance raises no notification.
                if (object.Equals(Movements, value))
                    return;

                _Movements = value;
                RaisePropertyChanged("Movements");
            }
        }

        public ICommand GoToBinContentsCommand
        {
            get
            {
                return _goToBinContentsCommand;
            }
            set
            {
                if (object.Equals(_goToBinContentsCommand, value))
                    return;

                _goToBinContentsCommand = value;
                RaisePropertyChanged("GoToBinContentsCommand");
            }
        }

        public Bin SelectedBin
        {
            get
            {
                return _selectedBin;
            }
            set
            {
                if (object.Equals(_selectedBin, value))
                    return;

                // The bin feeds into MaxQuantity, so the cap is re-read whenever the bin changes.
                _selectedBin = value;
                RaisePropertyChanged("MaxQuantity");
                RaisePropertyChanged("SelectedBin");
            }
        }

        public LicensePlate SelectedLicensePlate
        {
            get
            {
                return _selectedLicensePlate;
            }
            set
            {
                if (object.Equals(_selectedLicensePlate, value))
                    return;

                // Changing the plate changes which bin contents count as available stock, so
                // MaxQuantity is raised as well.
                _selectedLicensePlate = value;
                RaisePropertyChanged("MaxQuantity");
                RaisePropertyChanged("SelectedLicensePlate");
            }
        }

        public AdHocMovement SelectedLine
        {
            get
            {
                return _selectedLine;
            }
            set
            {
                if (object.Equals(_selectedLine, value))
                    return;

                // The deletable flag, the shown quantity and the cap all derive from the selected
                // line, so each is raised before the line itself.
                _selectedLine = value;
                RaisePropertyChanged("SelectedLineCanBeDeleted");
                RaisePropertyChanged("SelectedQuantity");
                RaisePropertyChanged("MaxQuantity");
                RaisePropertyChanged("SelectedLine");
            }
        }

        /// <summary>
        /// Bound by the view to enable deleting the selected line; it is true whenever any line is
        /// selected.
        /// </summary>
        public bool SelectedLineCanBeDeleted { get => SelectedLine != null; }

        public ICommand RefreshCommand
        {
            get
            {
                return _refreshCommand;
            }
            set
            {
                if (object.Equals(_refreshCommand, value))
                    return;

                _refreshCommand = value;
                RaisePropertyChanged("RefreshCommand");
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return _isRefreshing;
            }
            set
            {
                if (_isRefreshing == value)
                    return;

                _isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }

        /// <summary>
        /// Switching between take and place changes which quantity the panel shows and edits, so
        /// every mode-dependent property is raised here.
        /// </summary>
        public QuantityPanelActionType SelectedAction
        {
            get { return this._selectedAction; }
            set
            {
                if (this._selectedAction == value)
                    return;

                this._selectedAction = value;

                RaisePropertyChanged("SelectedQuantity");
                RaisePropertyChanged("MaxQuantity");
                RaisePropertyChanged("IsTakeMode");
                RaisePropertyChanged("IsPlaceMode");
                RaisePropertyChanged("SelectedAction");

                // The previous selection may not belong to the new mode's list, so it is cleared
                // before the list is rebuilt.
                SelectedLine = null;
                // Starts the rebuild without awaiting it, so the setter returns while the refresh
                // is still running.
                UpdateListAfterTakePlaceActionChange();
            }
        }

        public ICommand DeleteLineCommand
        {
            get
            {
                return _deleteLineCommand;
            }
            set
            {
                if (object.Equals(_deleteLineCommand, value))
                    return;

                _deleteLineCommand = value;
                RaisePropertyChanged("DeleteLineCommand");
            }
        }

        public ICommand DeleteSelectedLineCommand
        {
            get
            {
                return _deleteSelectedLineCommand;
            }
            set
            {
                if (object.Equals(_deleteSelectedLineCommand, value))
                    return;

                _deleteSelectedLineCommand = value;
                RaisePropertyChanged("DeleteSelectedLineCommand");
            }
        }

        public ICommand GoToItemInfoCommand
        {
            get
            {
                return _goToItemInfoCommand;
            }
            set
            {
                if (object.Equals(_goToItemInfoCommand, value))
                    return;

                _goToItemInfoCommand = value;
                RaisePropertyChanged("GoToItemInfoCommand");
            }
        }

        public ICommand GoToSettingsCommand
        {
            get
            {
                return _goToSettingsCommand;
            }
            set
            {
                if (object.Equals(_goToSettingsCommand, value))
                    return;

                _goToSettingsCommand = value;
                RaisePropertyChanged("GoToSettingsCommand");
            }
        }

        public ICommand GoToSelectedItemInfoCommand
        {
            get
            {
                return _goToSelectedItemInfoCommand;
            }
            set
            {
                if (object.Equals(_goToSelectedItemInfoCommand, value))
                    return;

                _goToSelectedItemInfoCommand = value;
                RaisePropertyChanged("GoToSelectedItemInfoCommand");
            }
        }

        /// <summary>
        /// In place mode this shows the line's placed quantity, otherwise the taken quantity; with
        /// no line selected it is 0.
        /// </summary>
        public decimal SelectedQuantity
        {
            get
            {
                if (SelectedAction == QuantityPanelActionType.Place)
                    return SelectedLine == null ? 0 : SelectedLine.QtyPlaced;
                else
                    return SelectedLine == null ? 0 : SelectedLine.QtyTaken;
            }
            set
            {
                // Re-entering the shown value does nothing, which also keeps a binding echo from
                // writing the line again.
                if (decimal.Equals(SelectedQuantity, value))
                    return;

                // The write may be clamped or refused with an error, so the raise afterwards makes
                // the view re-read what was actually stored.
                SetSelectedLineQuantity(value);
                RaisePropertyChanged("SelectedQuantity");
            }
        }

        /// <summary>
        /// Returns the highest quantity the panel accepts for the selected line and, as a side
        /// effect, sets MaxQuantityReachedMessage to explain that limit. The checks run in a fixed
        /// order and the first match wins.
        /// </summary>
        public decimal MaxQuantity
        {
            get
            {
                // With no bin or no line nothing can be entered; the message names the missing bin
                // first when both are missing.
                if (SelectedLine == null || SelectedBin == null)
                {
                    MaxQuantityReachedMessage = SelectedBin == null ? WarehouseStrings.NoBinSelected : WarehouseStrings.NoLineSelected;
                    return 0;
                }

                // A serial-tracked line that already has a unit taken is capped at 1 in either
                // mode, since one serial number stands for one unit.
                if (!string.IsNullOrEmpty(SelectedLine.SerialNo) && SelectedLine.QtyTaken >= 1)
                {
                    MaxQuantityReachedMessage = WarehouseStrings.SerialMaxQtyIsOne;
                    return 1;
                }

                // Taking
                if (SelectedAction == QuantityPanelActionType.Take && SelectedLine.FromBinCode != SelectedBin.Code)
                {
                    MaxQuantityReachedMessage = WarehouseStrings.LineAssignedToADifferentBin;
                    return 0;
                }

                // Placing
                if (SelectedAction == QuantityPanelActionType.Place)
                {
                    MaxQuantityReachedMessage = WarehouseStrings.NoMore;
                    return SelectedLine.QtyTaken;
                }

                // Take mode in the line's own bin: the cap is the stock in that bin (and plate)
                // minus what other lines of the same origin already took. With 10 in the bin and 4
                // taken elsewhere, the cap is 6.
                var maxStock = this.GetStockAvailable(SelectedLine, SelectedBin.Code, SelectedLicensePlate?.Id);
                MaxQuantityReachedMessage = MaxQuantityReachedMessage = string.Format(WarehouseStrings.MaxStockReached, maxStock, SelectedLine.UnitOfMeasureCode);
                return maxStock;
            }
        }

        public string MaxQuantityReachedMessage
        {
            get
            {
                return this._maxQuantityReachedMessage;
            }
            set
            {
                // Compared ordinally because MaxQuantity recomputes this message on every read;
                // identical text raises no event.
                if (string.Equals(this._maxQuantityReachedMessage, value, StringComparison.Ordinal))
                    return;

                this._maxQuantityReachedMessage = value;
                RaisePropertyChanged("MaxQuantityReachedMessage");
            }
        }

        public ICommand SortCommand
        {
            get
            {
                return _sortCommand;
            }
            set
            {
                if (object.Equals(_sortCommand, value))
                    return;

                _sortCommand = value;
                RaisePropertyChanged("SortCommand");
            }
        }

        public ICommand FilterCommand
        {
            get
            {
                return _filterCommand;
            }
            set
            {
                if (object.Equals(_filterCommand, value))
                    return;

                _filterCommand = value;
                RaisePropertyChanged("FilterCommand");
            }
        }

        public OrderType SelectedSorting
        {
            get { return this._selectedSorting; }
            set
            {
                if (this._selectedSorting == value)
                    return;

                this._selectedSorting = value;
                RaisePropertyChanged("SelectedSorting");
            }
        }

        public FilterType SelectedFilter
        {
            get { return this._selectedFilter; }
            set
            {
                if (this._selectedFilter == value)
                    return;

                this._selectedFilter = value;
                RaisePropertyChanged("SelectedFilterLabel");
                RaisePropertyChanged("SelectedFilterStatus");
                RaisePropertyChanged("SelectedFilter");
            }
        }

        public bool IsTakeMode => SelectedAction == QuantityPanelActionType.Take;
        public bool IsPlaceMode => SelectedAction == QuantityPanelActionType.Place;

        /// <summary>
        /// Label shown on the filter button for the current filter; unknown values fall back to an
        /// empty string.
        /// </summary>
        public string SelectedFilterLabel
        {
            get
            {
                switch (SelectedFilter)
                {
                    case FilterType.All:
                        return WarehouseStrings.All;
                    case FilterType.Pending:
                        return WarehouseStrings.Pending;
                    case FilterType.Bin:
                        return WarehouseStrings.SelectedBin;
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Picks the filter button's look: All shows no filter, Pending shows a chosen filter, and
        /// Bin shows a clear button, because the bin filter is removed by tapping rather than
        /// picked from the menu.
        /// </summary>
        public FilterButtonStatus SelectedFilterStatus
        {
            get
            {
                switch (SelectedFilter)
                {
                    case FilterType.All:
                        return FilterButtonStatus.NoFilter;
                    case FilterType.Pending:
                        return FilterButtonStatus.FilterSelected;
                    case FilterType.Bin:
                        return FilterButtonStatus.ClearFilter;
                    default:
                        return FilterButtonStatus.NoFilter;
                }
            }
        }

        public EmptyListType EmptyListType
        {
            get { return this._emptyListType; }
            set
            {
                if (this._emptyListType == value)
                    return;

                this._emptyListType = value;
                RaisePropertyChanged("EmptyListType");
            }
        }

        /// <summary>
        /// Bin filters on the selected bin and is only set in code or offered when a bin is
        /// selected, because SetListFilter reads SelectedBin.Code.
        /// </summary>
        public enum FilterType
        {
            All,
            Pending,
            Bin
        }

        /// <summary>
        /// Bin sorts by the source bin in take mode and by the destination bin in place mode;
        /// ProductName sorts by description.
        /// </summary>
        public enum OrderType
        {
            ProductName,
            Bin
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Wires every command, hooks page-pop cleanup, then starts the first server download.
        /// </summary>
        public AdHocMovementsViewModel()
        {
            GoToBinContentsCommand = new Command(GoToBinContents);
            BarcodeCommand = new Command<Barcode>((barcode) => OnBarcodeReceived(barcode));
            DeleteLineCommand = new Command<AdHocMovement>(DeleteLine);
            DeleteSelectedLineCommand = new Command(() => DeleteLine(SelectedLine));
            SendToServerCommand = new Command(() => SendToServer());
            RefreshCommand = new Command(() => RefreshFromServer(false));
            GoToItemInfoCommand = new Command<AdHocMovement>(GoToItemInfo);
            GoToSelectedItemInfoCommand = new Command(() => GoToItemInfo(SelectedLine));
            
            // All and ProductName are the enums' first members and match the fields' default
            // values, so these setters return early and raise nothing.
            SelectedFilter = FilterType.All;
            SelectedSorting = OrderType.ProductName;

            SortCommand = new Command(() => OnSelectOrder());
            FilterCommand = new Command(() => OnSelectFilter());
            GoToSettingsCommand = new Command(() => GoToSettings());

            // Leaving the page drops empty lines and folds unplaced quantities into their placed
            // siblings, so stray zero lines do not build up in Realm.
            PageWasPopped += (sender, e) => CleanUpAsync();
            // Started without awaiting; the constructor returns while the loading dialog stays up
            // until the download and the list rebuild finish.
            RefreshFromServer(true);
        }

        #endregion

        #region Lines

        /// <summary>
        /// Opens item info for the line's item number; the tapped line and the selected-line
        /// command both end here.
        /// </summary>
        void GoToItemInfo(AdHocMovement line)
        {
            this.CoreMethods.PushPageModel<Warehouse.ViewModels.Info.ItemInfoViewModel>(line.ItemNo);
        }

        /// <summary>
        /// Removes one line from the screen and from Realm; a line already known to the server is
        /// also queued in DeletedLines so the next send deletes it there.
        /// </summary>
        public void DeleteLine(AdHocMovement line)
        {
            if (line == null)
                return;

            // Computed before the Realm removal, because after the line is removed its Id can no
            // longer be read.
            var wasSelection = SelectedLine?.Id == line.Id;

            // Add the line to the list of lines pending deletion
            if (line.ServerEntryNo > 0)
                DeletedLines.Add(line.ServerEntryNo);

            // Remove from the observable collection
            var lineToRemove = Movements.FirstOrDefault(mov => mov.Id == line.Id);
            if (lineToRemove != null)
                Movements.Remove(lineToRemove);

            if (wasSelection)
                SelectedLine = null;

            // Delete from Realm
            using (var trans = _realm.BeginWrite())
            {
                _realm.Remove(line);
                trans.Commit();
            }
        }

        /// <summary>
        /// Meant to be called inside a write transaction on the given realm (the WriteAsync
        /// callbacks below), because RemoveRange needs an open write.
        /// </summary>
        public void DeleteLines(IQueryable<AdHocMovement> lines, Realm realm)
        {
            // Cleared first because the selected line may be among those removed, and a removed
            // Realm object can no longer be read by the bound properties.
            SelectedLine = null;

            // Add to the list of lines pending deletion
            var serverLines = lines.Where(mov => mov.ServerEntryNo != 0).ToList();
            foreach (var serverLine in serverLines)
                DeletedLines.Add(serverLine.ServerEntryNo);

            // Delete from Realm
            realm.RemoveRange(lines);
        }

        #endregion
        #region Refresh list

        /// <summary>
        /// The first load shows a modal loading dialog; pull-to-refresh instead uses the
        /// IsRefreshing spinner. Errors are shown and do not stop the indicators from being reset.
        /// </summary>
        private async Task RefreshFromServer(bool showLoadingDialog)
        {
            if (showLoadingDialog)
                AlertHelper.ShowLoading(WarehouseStrings.Loading);

            if (!showLoadingDialog)
                IsRefreshing = true;

            try
            {
                // First download from the server the moves pending for this location
                await _services.DownloadAdHocMovements();

                // Remove lines that are pending for deletion
                RemoveLinesPendingDeletion();

                // Now refresh the screen's list
                await RefreshList();
            }
            catch (Exception ex)
            {
                AlertHelper.ShowError(ex.Message);
            }

            if (showLoadingDialog)
                AlertHelper.HideLoading();

            // Reset on both paths so the pull-to-refresh spinner always stops, even after the
            // modal path or an error.
            IsRefreshing = false;
        }

        /// <summary>
        /// Does nothing until a bin has been scanned, because the stock info page needs a bin to
        /// show.
        /// </summary>
        void GoToBinContents()
        {
            if (SelectedBin != null)
                this.CoreMethods.PushPageModel<Warehouse.ViewModels.Info.StockInfoViewModel>(SelectedBin);
        }

        /// <summary>
        /// Rebuilds Movements from Realm and restores a selection: the line with selectedId if
        /// given, otherwise the current line while it still exists. Before querying it removes
        /// empty lines, splits partly placed lines in take mode, and creates or merges lines for
        /// the selected bin when the bin filter is on.
        /// </summary>
        public async Task RefreshList(string selectedId = null)
        {
            AlertHelper.ShowLoading(WarehouseStrings.RefreshingList);

            // Runs first, so a selected line that this deletes is caught by the IsValid check
            // below instead of being read after removal.
            await DeleteEmptyLinesAsync();

            if (selectedId == null)
                selectedId = SelectedLine != null && SelectedLine.IsValid ? SelectedLine.Id : null;

            // Split movement lines that have been partially placed, so that the remaining taken quantity
            // gets a line of its own
            if (SelectedAction == QuantityPanelActionType.Take)
                SplitTakeLinesPartiallyPlaced();

            // Updating in the list (contents and list might have been updated
            // by the user another device or remotely in the server)
            if (SelectedFilter == FilterType.Bin)
            {
                if (SelectedAction == QuantityPanelActionType.Place)
                {
                    UpdatePlaceLinesForSelectedBin();
                }
                else
                {
                    await UpdateTakeLinesForSelectedBin();
                }
            }

            // Only lines of the active location are listed; filter and sort are applied to the
            // Realm query before it is copied into the new collection.
            var query = _realm.All<AdHocMovement>().Where(mov => mov.LocationCode == ActiveLocation.Code);
            query = SetListFilter(query);
            query = SetListOrder(query);

            this.Movements = new ObservableCollection<AdHocMovement>(query.ToList());
            // Raised again explicitly, because the setter returns without notifying if it
            // considers the new collection equal to the old one.
            RaisePropertyChanged("Movements");

            // Clearing first makes the following assignment raise notifications even when the same
            // line is found again in the new collection.
            SelectedLine = null;
            SelectedLine = selectedId == null
                           ? null
                           : Movements.FirstOrDefault(inv => inv.Id == selectedId);

            
            // A list holding a single line selects it, so the user can enter a quantity straight
            // away.
            if (SelectedLine == null && Movements.Count() == 1)
                SelectedLine = Movements.FirstOrDefault();
            
            // Looks at the unfiltered lines of the location: if any exist, an empty list means the
            // filters hide them; otherwise it prompts to scan.
            EmptyListType = _realm.All<AdHocMovement>().Where(mov => mov.LocationCode == ActiveLocation.Code).Any()
                            ? EmptyListType.SelectedFilters
                            : EmptyListType.ScanToStart;
            
            AlertHelper.HideLoading();
        }

        /// <summary>
        /// Narrows the query by SelectedFilter; the Bin case reads SelectedBin.Code, so it needs a
        /// selected bin.
        /// </summary>
        private IQueryable<AdHocMovement> SetListFilter(IQueryable<AdHocMovement> query)
        {
            switch (SelectedFilter)
            {
                // Don't apply any filter
                case FilterType.All:
                    break;

                // Lines pending
                case FilterType.Pending:
                    query = query.Where(inv => !inv.Completed);
                    break;

                // Only lines where this Bin is the destination or the origin (taking) / destination (placing)
                case FilterType.Bin:
                    // Placing: lines already placed in this bin, plus lines with nothing placed
                    // yet that come from another bin and could be placed here. Taking: lines taken
                    // from this bin.
                    query = SelectedAction == QuantityPanelActionType.Place
                            ? query.Where(mov => mov.ToBinCode == SelectedBin.Code || (mov.QtyPlaced == 0 && mov.FromBinCode != SelectedBin.Code))
                            : query.Where(mov => mov.FromBinCode == SelectedBin.Code);
                    break;
            }
            return query;
        }

        /// <summary>
        /// Shows All and Pending, plus SelectedBin when a bin is scanned, and refreshes only when
        /// the choice changes the filter. Cancel matches none of the labels and leaves the filter
        /// as it is.
        /// </summary>
        public async Task OnSelectFilter()
        {
            // The bin filter must be toggled from code (can't be set from this menu)
            if (SelectedFilter == FilterType.Bin)
            {
                await SetRecommendedFilterAfterBinFilterDeselected();
                return;
            }

            var currentFilter = SelectedFilter;
            var list = new List<string> { WarehouseStrings.All, WarehouseStrings.Pending };

            // Option for filtering by the current bin only
            if (SelectedBin != null)
                list.Add(WarehouseStrings.SelectedBin);

            var filter = await this.CoreMethods.DisplayActionSheet(
                                           WarehouseStrings.Filter, WarehouseStrings.Cancel, null, list.ToArray());

            // Apply filter
            if (filter == WarehouseStrings.All) SelectedFilter = FilterType.All;
            if (filter == WarehouseStrings.Pending) SelectedFilter = FilterType.Pending;
            if (filter == WarehouseStrings.SelectedBin) SelectedFilter = FilterType.Bin;

            // Compared with the value saved before the menu, so choosing the current filter again
            // skips the rebuild.
            if (currentFilter != SelectedFilter)
                await RefreshList();
        }

        /// <summary>
        /// Applies a filter on what is being displayed based on Take/Place mode.
        /// For Take mode, let's show all lines only if no bin is selected. Otherwise take lines go pending for taking.
        /// For Place mode, let's show pending lines by default.
        /// </summary>
        /// <returns></returns>
        private async Task SetRecommendedFilterAfterBinFilterDeselected()
        {
            // Take mode goes back to All.
            if (SelectedAction == QuantityPanelActionType.Take)
            {
                // Take mode
                SelectedFilter = FilterType.All;
            }
            else
            {
                // Place mode             
                SelectedFilter = FilterType.Pending;

                // Place mode tries Pending first and falls back to All when no line of the
                // location is pending, so the list is not left empty.
                var query = _realm.All<AdHocMovement>().Where(mov => mov.LocationCode == ActiveLocation.Code);
                query = SetListFilter(query);
                if (!query.Any())
                    SelectedFilter = FilterType.All;
            }

            await RefreshList();
        }

        /// <summary>
        /// Lets the user sort by bin or by product name; the list is rebuilt after any answer,
        /// including cancel.
        /// </summary>
        public async Task OnSelectOrder()
        {
            var orderBy = await this.CoreMethods.DisplayActionSheet(
                                            WarehouseStrings.Organize, WarehouseStrings.Cancel, null, new string[] { WarehouseStrings.Bins, WarehouseStrings.ProductName });

            if (orderBy == WarehouseStrings.Bins) SelectedSorting = OrderType.Bin;
            if (orderBy == WarehouseStrings.ProductName) SelectedSorting = OrderType.ProductName;
            await RefreshList();
        }

        /// <summary>
        /// Bin sorting follows the bin that matters in the current mode: the source bin when taking
        /// and the destination bin when placing.
        /// </summary>
        private IQueryable<AdHocMovement> SetListOrder(IQueryable<AdHocMovement> query)
        {
            var order = SelectedSorting == OrderType.Bin
                        ? (SelectedAction == QuantityPanelActionType.Take
                            ? query.OrderBy(ubi => ubi.FromBinCode)
                            : query.OrderBy(ubi => ubi.ToBinCode))
                        : query.OrderBy(nam => nam.Description);
            return order;
        }

        #endregion
        #region Barcodes

        /// <summary>
        /// Checks in a fixed order: a bin, then a license plate, then an item. A code that is none
        /// of these shows an unknown barcode error.
        /// </summary>
        public async Task OnBarcodeReceived(Barcode barcode)
        {
            var barcodeHandled = await HandleBinBarcode(barcode);

            // It's not a bin barcode, check if it's a license plate barcode
            if (!barcodeHandled)
                barcodeHandled = await HandleLicensePlateBarcode(barcode);

            if (barcodeHandled)
                return;

            // It's not a license plate code either, let's check if next it's an item
            var readData = await BarcodeHelper.UpdateItemValues(barcode, false);
            if (readData)
                await OnItemBarcodeRead(barcode);
            else
                AlertHelper.ShowError(WarehouseStrings.UnknownBarcode);
        }

        /// <summary>
        /// An item scan needs a bin, because the bin decides which line the item belongs to; the
        /// scan then selects or creates that line and adds the scanned quantity to it.
        /// </summary>
        public async Task OnItemBarcodeRead(Barcode barcode)
        {
            if (SelectedBin == null)
            {
                AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
                return;
            }

            // Delete empty lines (especially the ones created automatically from trying to take from every bin with the item)
            if (SelectedAction == QuantityPanelActionType.Take)
                await DeleteEmptyLinesAsync();
            
            await SelectItem(barcode);
            AddQuantityOnBarcodeRead(barcode);
        }

        /// <summary>
        /// Returns false when the barcode is not a bin, so the caller can try other kinds.
        /// </summary>
        protected async Task<bool> HandleBinBarcode(Barcode barcode)
        {
            var bin = BarcodeHelper.GetBin(barcode);
            if (bin == null)
                return false;

            SelectedBin = bin;
            // A plate chosen earlier is cleared, so stock is not looked up in a plate from the
            // previous bin.
            SelectedLicensePlate = null;

            // Let's set a bin filter right away so that it shows results
            if (SelectedFilter != FilterType.Bin)
                SelectedFilter = FilterType.Bin;

            await RefreshList();
            return true;
        }
        
        /// <summary>
        /// Returns false when plates are turned off or the code is not a plate, so the caller moves
        /// on to item handling.
        /// </summary>
        protected async Task<bool> HandleLicensePlateBarcode(Barcode barcode)
        {
            // Not using license plates
            if (!AppSettings.LicensePlatesEnabled)
                return false;

            var licensePlate = await BarcodeHelper.GetLicensePlate(barcode, SelectedBin);
            if (licensePlate == null)
                return false;

            // You can either set it as the active license plate, or create a line for the container itself
            // which can be moved (place) without moving the ocntents
            if (await AskUserIfTheyWantTheLicensePlate())
            {
                // Existing taking line? Select it. This is a take of the license plate
                var line = _realm.All<AdHocMovement>().FirstOrDefault(mov => mov.IsContainer && mov.SerialNo == licensePlate.Id);
                if (line == null)
                    line = CreateLine(licensePlate);

                SelectedLicensePlate = null;
                // Selects the matching object from Movements, so a container line that the current
                // filter hides, or one that could not be created, leaves nothing selected.
                SelectedLine = line == null ? null : Movements.FirstOrDefault(ln => ln.Id == line.Id);
            }
            else
            {
                // A licence plate number was scanned - we want the user to choose an item line and specify the quantity to be moved
                SelectedLicensePlate = licensePlate;

                // In take mode with stock warnings on, the bin contents are refreshed so the
                // plate's contents are current; the call is not awaited.
                if (SelectedAction == QuantityPanelActionType.Take && SelectedBin != null && StockWarning)
                    UpdateBinContents(SelectedBin);
            }
            return true;
        }
        
        /// <summary>
        /// Asks whether to move the plate itself or use it for taking or placing items; only the
        /// MoveTheLicensePlate answer returns true, and any other answer leads the caller to use
        /// the plate as the active container.
        /// </summary>
        private async Task<bool> AskUserIfTheyWantTheLicensePlate()
        {
            var placeOrTakePlate = SelectedAction == QuantityPanelActionType.Place
                                   ? WarehouseStrings.SelectLicensePlateAsContainerPlace
                                   : WarehouseStrings.SelectLicensePlateAsContainerTake;

            var action = await this.CoreMethods.DisplayActionSheet(WarehouseStrings.WhatDoYouWantToDo, WarehouseStrings.Cancel, null, 
                                                                   new string[] { WarehouseStrings.MoveTheLicensePlate, placeOrTakePlate });
            return action == WarehouseStrings.MoveTheLicensePlate;
        }
        #endregion

        #region Item selection

        /// <summary>
        /// Take mode picks or creates a line at once; place mode can only pick among lines that
        /// were already taken.
        /// </summary>
        public async Task SelectItem(Barcode barcode)
        {
            if (SelectedAction == QuantityPanelActionType.Take)
            {
                SelectItemTake(barcode);
            } else
            {
                await SelectItemPlace(barcode);
            }
        }

        /// <summary>
        /// When taking we create a line on the spot (unlike reclass).
        /// If a line already exists for this item, that line gets selected
        /// </summary>
        /// <returns></returns>
        private void SelectItemTake(Barcode barcode)
        {
            // Copied to a list before filtering on the selected bin, so the bin comparison runs in
            // memory; the first line of this item from this bin is reused.
            var line = GetLineQueryFor(barcode).ToList()
                                            .FirstOrDefault(inv => inv.FromBinCode == SelectedBin.Code);

            // Without a matching line a new take line is made; CreateLine returns null when the
            // bin holds no stock, which leaves nothing selected.
            SelectedLine = line ?? CreateLine(barcode);
        }

        /// <summary>
        /// When placing we need to search within the existing take lines to find the one that matches the item read
        /// That's how we know the origin (source) of the stock we're about to place and how much,
        /// so that we don't allow the user to place stock that hasn't been taken
        /// </summary>
        /// <returns></returns>
        private async Task SelectItemPlace(Barcode barcode)
        {
            // Select a movement in the current bin which hasn't been completed yet
            var query = GetLineQueryFor(barcode).ToList();
            // Tries three searches in order: an open line already placing into this bin, then any
            // open taken line, then any taken line even if completed. For example, with one
            // completed line and one open line from another bin, the open line wins.
            var lineId = query.FirstOrDefault(inv => inv.ToBinCode == SelectedBin.Code && !inv.Completed)?.Id
                         // Select any other movement which hasn't been completed yet
                         ?? query.FirstOrDefault(inv => inv.FromBinCode != null && !inv.Completed)?.Id
                         // Select any other movement which has any taken quantity
                         ?? query.FirstOrDefault(inv => inv.FromBinCode != null)?.Id;

            // No taking can be found for this placing
            if (lineId == null)
                AlertHelper.ShowError(string.Format(WarehouseStrings.AdhocCantPlaceWithoutTake, barcode.ItemNo));

            // Selection must come from Movements, because the bound list holds those objects.
            SelectedLine = lineId == null
                           ? null
                           : Movements.FirstOrDefault(mov => mov.Id == lineId);

            // Not found - This means, that a line may be partially placed, and not visible in the Uncompleted filter
            if (lineId != null && SelectedLine == null)
            {
                SelectedFilter = FilterType.All;
                await RefreshList(lineId);
            }
        }

        #endregion

        #region Update list and contents

        /// <summary>
        /// Finds movements which have a quantity placed but aren't completed yet, and creates a line
        /// for the quantity taken but not placed
        /// </summary>
        private void SplitTakeLinesPartiallyPlaced()
        {
            // Covers every partly placed open line, in any location. For a line taken 10 and
            // placed 4, the line is closed at 4 taken and 4 placed, and a new line carries 6 taken
            // with nothing placed.
            var query = _realm.All<AdHocMovement>().Where(mov => mov.QtyPlaced > 0 && mov.Completed == false);

            var lines = query.ToList();
            foreach (var line in lines)
                CreateLineWithRemainingQty(line);
        }

        /// <summary>
        /// Makes sure the bin has a take line for each kind of stock it holds, so the list can
        /// offer them. Each new line has nothing taken, so it is removed later by
        /// DeleteEmptyLinesAsync if left unused.
        /// </summary>
        private async Task UpdateTakeLinesForSelectedBin()
        {
            if (SelectedBin == null)
                return;

            // Check if we have to download the list of items first
            if (!SelectedBin.ContentsUpdated)
            {
                AlertHelper.ShowLoading(WarehouseStrings.DownloadingBinContents);
                await UpdateBinContents(SelectedBin);
                AlertHelper.HideLoading();
            }

            // Check which lines already exist
            var existingLines = GetKeysForExistingLines(SelectedBin.Code);

            // Check the bin's contents
            var binContents = new BinHelper().GetBinContentsQuery(SelectedBin).ToList();

            // New lines
            var newLines = new List<AdHocMovement>();

            // Create the take move lines for each combination of item+variant found in the bin
            foreach (var binContent in binContents)
            {
                // Stock inside a container is only offered when that plate is selected. Loose
                // stock is only offered when no plate is selected. A plate itself is moved whole,
                // never as a take line.
                var licensePlateMatch = SelectedLicensePlate != null && binContent.LicensePlateId == SelectedLicensePlate.Id;
                var looseContentMatch = SelectedLicensePlate == null && !binContent.InsideContainer && !binContent.IsContainer;
                if (binContent.Quantity > 0 && (licensePlateMatch || looseContentMatch) )
                {
                    var line = CreateTakeLine(
                                    binContent.ItemNo, binContent.VariantCode, binContent.Description, binContent.LotNo, binContent.SerialNo, 
                                    binContent.UnitOfMeasureCode, binContent.QuantityPerUnitOfMeasure);

                    // Only new keys are written; a key that already has a line keeps that line.
                    if (!existingLines.ContainsKey(line.SourceItemKey))
                        newLines.Add(line);
                }
            }

            // Store in realm
            await _realm.WriteAsync(tmpRealm =>
            {
                foreach (var line in newLines)
                    tmpRealm.Add(line);
            });
        }

        /// <summary>
        /// Reshapes lines around the selected destination bin in two passes. The first folds
        /// unplaced lines into a sibling already placed here. The second closes partly placed lines
        /// that went to other bins: their remainder moves to a sibling placed here or becomes a new
        /// line.
        /// </summary>
        private void UpdatePlaceLinesForSelectedBin()
        {
            if (SelectedBin == null)
                return;

            // Combine lines taken from the same bin
            var lines = _realm.All<AdHocMovement>()
                              .Where(mov => mov.LocationCode == ActiveLocation.Code && mov.QtyPlaced == 0);

            foreach (var line in lines.ToList())
            {
                var linePlacedInCurrentBin = GetLineWithSameOriginAssignedToSelectedBin(line);

                // Take is already in the correct bin? Combine lines
                if (linePlacedInCurrentBin != null)
                {
                    // Example: a sibling here has 4 taken and 4 placed, and the unplaced line has
                    // 6 taken. The sibling ends with 10 taken, 4 placed and stays open, and the
                    // unplaced line is deleted.
                    _realm.Write(() =>
                    {
                        linePlacedInCurrentBin.QtyTaken += line.QtyTaken;
                        linePlacedInCurrentBin.Completed = linePlacedInCurrentBin.QtyTaken == linePlacedInCurrentBin.QtyPlaced;
                        linePlacedInCurrentBin.Modified = true;
                    });
                    // Called after the write above has committed, because DeleteLine opens its own
                    // transaction; it also queues the line for server deletion when it has an
                    // entry number.
                    DeleteLine(line);
                }
            }

            // Find lines that have been taken from the same bin where the part of the taken quantity had been placed on a different bin
            var incompleteTakeLinesFromTheSameBin = _realm.All<AdHocMovement>()
                                  .Where(mov => mov.LocationCode == ActiveLocation.Code &&
                                                mov.Completed == false && mov.QtyPlaced > 0 &&
                                                mov.FromBinCode != SelectedBin.Code && mov.ToBinCode != SelectedBin.Code);

            foreach (var line in incompleteTakeLinesFromTheSameBin.ToList())
            {
                var linePlacedInCurrentBin = GetLineWithSameOriginAssignedToSelectedBin(line);

                // Take is already in the correct bin? Combine lines
                if (linePlacedInCurrentBin != null)
                {
                    // Example: the line has 10 taken and 4 placed; the sibling here gains 6 taken,
                    // and the line is closed at 4 taken and 4 placed.
                    _realm.Write(() =>
                    {
                        linePlacedInCurrentBin.QtyTaken += line.QtyTaken - line.QtyPlaced;
                        linePlacedInCurrentBin.Completed = linePlacedInCurrentBin.QtyTaken == linePlacedInCurrentBin.QtyPlaced;
                        linePlacedInCurrentBin.Modified = true;

                        line.QtyTaken = line.QtyPlaced;
                        line.Completed = true;
                        line.Modified = true;
                    });
                }
                else
                {
                    // No sibling in this bin: the remainder gets a line of its own, with nothing
                    // placed, that can be placed anywhere.
                    CreateLineWithRemainingQty(line);
                }
            }
        }

        /// <summary>
        /// Runs when take/place mode changes: rebuilds the list, widens an empty Pending view to
        /// All, and selects the only line when just one remains.
        /// </summary>
        private async Task UpdateListAfterTakePlaceActionChange()
        {
            await RefreshList();

            // No pending lines, reset selection to All
            if (SelectedFilter == FilterType.Pending && Movements.Count() == 0)
            {
                SelectedFilter = FilterType.All;
                await RefreshList();
            }

            // Only one line
            if (Movements.Count() == 1)
                SelectedLine = Movements.FirstOrDefault();
        }
        #endregion

        #region Get lines

        /// <summary>
        /// Returns a line which isn't the one we're working on AND has: the same origin (source) for the movement AND has already been assigned a destination bin
        /// </summary>
        private AdHocMovement GetLineWithSameOriginAssignedToSelectedBin(AdHocMovement line)
        {
            // SingleOrDefault throws if more than one sibling with this origin is placed in the
            // selected bin, so the merges above rely on keeping at most one such line.
            return GetOtherLinesWithSameOrigin(line).Where(mov => mov.ToBinCode == SelectedBin.Code).SingleOrDefault();
        }

        /// <summary>
        /// Returns lines which came from the same origin (source) for the movement
        /// </summary>
        /// <returns></returns>
        private IQueryable<AdHocMovement> GetOtherLinesWithSameOrigin(AdHocMovement line, Realm realm = null)
        {
            if (realm == null)
                realm = _realm;

            return realm.All<AdHocMovement>()
                .Where(mov => mov.ItemNo == line.ItemNo
                    && mov.VariantCode == line.VariantCode
                    && mov.SerialNo == line.SerialNo
                    && mov.LotNo == line.LotNo
                    && mov.FromBinCode == line.FromBinCode
                    && mov.FromLicensePlateId == line.FromLicensePlateId
                    && mov.LocationCode == line.LocationCode
                    && mov.Id != line.Id);
        }

        private Dictionary<string, bool> GetKeysForExistingLines(string binCode)
        {
            // Copied to a list before filtering and grouping, so this runs in memory; grouping by
            // SourceItemKey removes duplicate keys that would make ToDictionary throw.
            return _realm.All<AdHocMovement>()
                    .ToList()
                    .Where(ln => ln.FromBinCode == binCode && ln.LocationCode == ActiveLocation.Code)
                    .GroupBy(ln => ln.SourceItemKey)
                    .ToDictionary(grp => grp.Key, grp => true);
        }

        #endregion

        #region Create / delete

        /// <summary>
        /// Creates a take line for a scanned item in the selected bin and plate, but only in take
        /// mode and only when stock is found. It returns null after showing an error, or silently
        /// in some variant or tracking cases.
        /// </summary>
        private AdHocMovement CreateLine(Barcode barcode)
        {
            // Can only create pending movement lines when taking (source document)
            if (SelectedAction != QuantityPanelActionType.Take)
            {
                AlertHelper.ShowError(WarehouseStrings.FirstTake);
                return null;
            }

            var binHelper = new BinHelper();
            // Plates are matched with an empty string instead of null, the same form that take
            // lines store in FromLicensePlateId.
            var stock = binHelper.GetStockAvailableInBin(barcode.ItemNo, barcode.VariantCode, barcode.LotNo, barcode.SerialNo, SelectedBin.Code,
                                                         SelectedLicensePlate?.Id ?? "",
                                                         out bool isVariantThreadingCondition);

            if (stock == 0)
            {
                // When the helper flags the variant/tracking condition and the barcode carries no
                // lot or serial, it returns null without an error; otherwise it reports either the
                // variant/tracking message or the plain no-stock message.
                if (!isVariantThreadingCondition || !string.IsNullOrEmpty(barcode.LotNo) || !string.IsNullOrEmpty(barcode.SerialNo))
                {
                    var noStockMessage = SelectedLicensePlate == null
                                         ? string.Format(WarehouseStrings.NoStockAvailable, barcode.ItemNo, SelectedBin.Code)
                                         : string.Format(WarehouseStrings.ItemNotFoundInLicensePlate, barcode.ItemNo, SelectedLicensePlate.Id);
                    AlertHelper.ShowError(isVariantThreadingCondition ? WarehouseStrings.NoStockForThisVariantOrTracking : noStockMessage);
                }

                return null;
            }

            var newline = CreateAndWriteTakeLine(barcode.ItemNo, barcode.VariantCode, barcode.Description, barcode.LotNo, barcode.SerialNo, barcode.UnitOfMeasureCode,
                                                                    barcode.QtyPerUnitOfMeasure);
            // Added straight to the bound list, so the line shows and can be selected without a
            // full refresh.
            Movements.Add(newline);

            // Change the unit of measure to the unit in which the calculated stock was found (for example scanning with a 500 Unit box)
            var binContents = GetBinContentsFor(newline, SelectedBin.Code, SelectedLicensePlate?.Id)
                              .FirstOrDefault();
            if (binContents != null && newline.UnitOfMeasureCode != binContents.UnitOfMeasureCode)
            {
                _realm.Write(() =>
                {
                    // Using qty per UOM from opposite bin content
                    newline.UnitOfMeasureCode = binContents.UnitOfMeasureCode;
                    newline.QtyPerUnitOfMeasure = binContents.QuantityPerUnitOfMeasure;
                });
            }
            return newline;
        }

        /// <summary>
        /// Builds an unmanaged line from the selected bin and plate, without writing it. Quantities
        /// stay at zero, and Modified is false, so the line is not sent unless it is edited.
        /// </summary>
        private AdHocMovement CreateTakeLine(string itemNo, string variantCode, string description, string lotNo, string serialNo, string unitOfMeasureCode, decimal qtyPerUnitOfMeasureCode)
        {
            return new AdHocMovement
            {
                Id = $"{Guid.NewGuid()}",
                LotNo = lotNo,
                SerialNo = serialNo,
                ItemNo = itemNo,
                FromBinCode = SelectedBin.Code,
                FromLicensePlateId = SelectedLicensePlate?.Id ?? "",
                VariantCode = variantCode,
                Description = description,
                LocationCode = AppSettings.ActiveLocationCode,
                Modified = false,
                UnitOfMeasureCode = unitOfMeasureCode,
                QtyPerUnitOfMeasure = qtyPerUnitOfMeasureCode
            };
        }

        /// <summary>
        /// Same as CreateTakeLine, but also adds the line to Realm in its own write transaction.
        /// </summary>
        private AdHocMovement CreateAndWriteTakeLine(string itemNo, string variantCode, string description, string lotNo, string serialNo, string unitOfMeasureCode, decimal qtyPerUnitOfMeasureCode)
        {
            var newline = CreateTakeLine(itemNo, variantCode, description, lotNo, serialNo, unitOfMeasureCode, qtyPerUnitOfMeasureCode);

            // Write the line to Realm
            _realm.Write(() =>
            {
                _realm.Add(newline);
            });
            return newline;
        }

        /// <summary>
        /// Splits a partly placed line. The new line keeps the origin, carries the taken quantity
        /// not yet placed, and has no destination. The source is closed with taken set equal to
        /// placed.
        /// </summary>
        private AdHocMovement CreateLineWithRemainingQty(AdHocMovement sourceLine)
        {
            var newLine = new AdHocMovement
            {
                Id = $"{Guid.NewGuid()}",
                Description = sourceLine.Description,
                FromBinCode = sourceLine.FromBinCode,
                FromLicensePlateId = sourceLine.FromLicensePlateId,
                FromZoneCode = sourceLine.FromZoneCode,
                IsContainer = sourceLine.IsContainer,
                ItemNo = sourceLine.ItemNo,
                LocationCode = sourceLine.LocationCode,
                LotNo = sourceLine.LotNo,
                Modified = true,
                QtyPerUnitOfMeasure = sourceLine.QtyPerUnitOfMeasure,
                QtyTaken = sourceLine.QtyTaken - sourceLine.QtyPlaced,
                SerialNo = sourceLine.SerialNo,
                UnitOfMeasureCode = sourceLine.UnitOfMeasureCode,
                VariantCode = sourceLine.VariantCode
            };

            // Write the line to Realm
            _realm.Write(() =>
            {
                // Runs in the same transaction as the insert, so the total taken across both lines
                // stays the same.
                sourceLine.QtyTaken = sourceLine.QtyPlaced;
                sourceLine.Completed = true;
                sourceLine.Modified = true;
                _realm.Add(newLine);
            });

            return newLine;
        }

        /// <summary>
        /// Builds the line that moves a whole plate: it is marked as a container, stores the plate
        /// Id as its serial, and has one unit taken. Its source is the plate's own bin, not the
        /// selected bin.
        /// </summary>
        private AdHocMovement CreateLine(LicensePlate licensePlate)
        {
            // Can only create pending movement lines when taking (source document)
            if (SelectedAction != QuantityPanelActionType.Take)
            {
                AlertHelper.ShowError(WarehouseStrings.FirstTake);
                return null;
            }

            if (licensePlate == null)
                return null;

            // The plate type supplies the item number, description and unit; a plate with an
            // unknown type gets no line.
            var lpType = _realm.Find<LicensePlateType>(licensePlate.LicensePlateTypeId);
            if (lpType == null)
                return null;

            var newline = new AdHocMovement
            { // IS container = true and Serial no = Licensie plate ID,  QTy taken is set to 1
                Id = $"{Guid.NewGuid()}",
                LotNo = "",
                SerialNo = licensePlate.Id,
                ItemNo = lpType.ItemNo,
                FromBinCode = licensePlate.BinCode,
                FromLicensePlateId = "",
                VariantCode = "",
                Description = lpType.ItemDescription,
                LocationCode = AppSettings.ActiveLocationCode,
                IsContainer = true,
                Modified = true,
                UnitOfMeasureCode = lpType.UnitOfMeasureCode ?? "",
				QtyPerUnitOfMeasure = 1,
				QtyTaken = 1
            };

            // Write the line to Realm
            _realm.Write(() =>
            {
                _realm.Add(newline);
            });

            Movements.Add(newline);
            return newline;
        }

        /// <summary>
        /// Values must match exactly, so a null lot or serial does not match an empty one. Lines
        /// without a source bin are left out.
        /// </summary>
        private IQueryable<AdHocMovement> GetLineQueryFor(Barcode barcode)
        {
            return _realm.All<AdHocMovement>()
                         .Where(rl => rl.ItemNo == barcode.ItemNo &&
                                      rl.LotNo == barcode.LotNo &&
                                      rl.SerialNo == barcode.SerialNo &&
                                      rl.VariantCode == barcode.VariantCode &&
                                      rl.FromBinCode != null);
        }
        #endregion

        #region Modify quantity

        /// <summary>
        /// Goes through the SelectedQuantity setter, so every scan passes the same cap and bin
        /// checks as a typed quantity.
        /// </summary>
        private void AddQuantityOnBarcodeRead(Barcode barcode)
        {
            if (SelectedLine == null || barcode == null)
                return;

            // For barcodes, we want to add each time a barcode is read (rather than just updating the lin quantity)
            // thus increasing quantity everytime that the same barcode is scanned over multiple bin contents
            SelectedQuantity = BarcodeHelper.AddQuantity(SelectedQuantity, SelectedLine.QtyPerUnitOfMeasure, barcode, false);
        }
        #endregion

        #region Send to server

        /// <summary>
        /// Lets the user send or send-and-register. Unplaced lines are cleaned up first, and the
        /// send is refused while any line of the location is still open. The list is downloaded
        /// again whether the send succeeds or fails.
        /// </summary>
        async Task SendToServer()
        {
            var action = await this.CoreMethods.DisplayActionSheet(WarehouseStrings.WhatDoYouWantToDo, WarehouseStrings.Cancel, null,
                                                                   new string[] { WarehouseStrings.Send, WarehouseStrings.SendAndRegister });

            // Cancel, or any answer other than the two options, stops here without changing
            // anything.
            if (action != WarehouseStrings.SendAndRegister && action != WarehouseStrings.Send)
                return;

            // Delete empty lines (especially the ones created automatically from trying to take from every bin with the item)
            await DeleteEmptyLinesAsync();
            // Runs before the completion check, so taken quantity with nothing placed is folded
            // into placed siblings or removed and does not block the send.
            await CollapseLinesWithNoQtyToPlaceAsync();

            // If not all pending movements lines were placed, don't continue
            var query = _realm.All<AdHocMovement>().Where(mov => mov.LocationCode == ActiveLocation.Code);
            if (query.Where(mov => mov.Completed == false).ToList().Count() != 0)
            {
                SelectedFilter = FilterType.Pending;
                // If the mode is already Place, the setter below returns early without refreshing,
                // so the refresh is done here instead.
                if (SelectedAction == QuantityPanelActionType.Place)
                    await RefreshList();
                // Switching to Place mode through the setter also rebuilds the list, now showing
                // the open lines that must be placed.
                SelectedAction = QuantityPanelActionType.Place;
                AlertHelper.ShowError(WarehouseStrings.TakenAndPlacedQuantitiesMustBeEqual);
                return;
            }
            SelectedLine = null; // Make sure Save modifications commit isn't done
            AlertHelper.ShowLoading(WarehouseStrings.SendingData);

            // Send the transfer orders and transfer lines to the server
            var modifiedLines = query.Where(mm => mm.Modified && mm.Completed).ToList();
            try
            {
                await _services.DeleteReclassBuffer(DeletedLines);
                await _services.Send(modifiedLines);
                // Cleared only after both calls succeed, so after a failure the same deletions are
                // sent again on the next attempt.
                DeletedLines.Clear();

                // Confirm order
                if (action == WarehouseStrings.SendAndRegister)
                {
                    await _services.ConfirmAdHocMovements();
                }

                AlertHelper.HideLoading();
            }
            catch (Exception ex)
            {
                await this.CoreMethods.DisplayAlert(WarehouseStrings.Error, ex.Message, WarehouseStrings.Accept);
                AlertHelper.HideLoading();
            }

            await RefreshFromServer(true);
        }
        #endregion

        #region Quantity and contents check

        /// <summary>
        /// Validates and stores a quantity for the selected line in the current mode. Repeated
        /// values do nothing, values above MaxQuantity are lowered to it with an error, and
        /// negative values become 0.
        /// </summary>
        public void SetSelectedLineQuantity(decimal quantity)
        {
            if (SelectedLine == null)
                return;

            if (SelectedAction == QuantityPanelActionType.Place && SelectedLine.QtyPlaced == quantity)
                return;

            if (SelectedAction == QuantityPanelActionType.Take && SelectedLine.QtyTaken == quantity)
                return;

            if (SelectedBin == null)
            {
                AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
                return;
            }

            // Example: with a cap of 6 and 3 entered, asking for 8 stores 6; if 6 is already
            // stored, nothing is written.
            if (quantity > MaxQuantity)
            {
                quantity = MaxQuantity;
                AlertHelper.ShowError(WarehouseStrings.NoMore);

                // If cannot write more, break
                if (SelectedQuantity == quantity)
                    return;
            }

            if (quantity < 0)
                quantity = 0;

            if (SelectedAction == QuantityPanelActionType.Place)
            {
                SetSelectedQuantityPlace(quantity);
                return;
            }

            SetSelectedQuantityTake(quantity);
        }

        /// <summary>
        /// Refuses to place back into the line's own bin and plate, to change a destination that
        /// already has stock placed, or to place into the plate the stock came from. Otherwise it
        /// writes the destination and the quantity.
        /// </summary>
        private void SetSelectedQuantityPlace(decimal quantity)
        {
            // The same bin is allowed only when a plate is involved on either side, because moving
            // stock into or out of a plate inside one bin is still a move.
            if (SelectedBin.Code == SelectedLine.FromBinCode && SelectedLicensePlate == null && string.IsNullOrEmpty(SelectedLine.FromLicensePlateId))
            {
                AlertHelper.ShowError(WarehouseStrings.CantTakeAndPlaceInTheSameBin);
                return;
            }

            if (SelectedBin.Code != SelectedLine.ToBinCode && SelectedLine.QtyPlaced > 0)
            {
                AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentBin);
                return;
            }

            if ((SelectedLicensePlate?.Id ?? "") != SelectedLine.ToLicensePlateId && SelectedLine.QtyPlaced > 0)
            {
                AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentLicensePlate);
                return;
            }

            if (SelectedLicensePlate != null && SelectedLicensePlate.Id == SelectedLine.FromLicensePlateId)
            {
                AlertHelper.ShowError(WarehouseStrings.CantTakeAndPlaceInTheSameLicensePlate);
                return;
            }
            
            // Save updated line to Realm
            _realm.Write(() =>
            {
                // Placing 0 clears the destination, so the line can later be placed into a
                // different bin or plate.
                SelectedLine.ToBinCode = quantity > 0 ? SelectedBin.Code : "";
                SelectedLine.ToLicensePlateId = quantity > 0 ? SelectedLicensePlate?.Id ?? "" : "";
                SelectedLine.QtyPlaced = quantity;
                SelectedLine.Modified = true;
                // Completion is recalculated on every write; a line is complete exactly when
                // placed equals taken.
                SelectedLine.Completed = SelectedLine.QtyPlaced == SelectedLine.QtyTaken;
            });
        }

        /// <summary>
        /// Takes must use the line's own bin and plate, and the taken quantity can't drop below
        /// what has already been placed.
        /// </summary>
        private void SetSelectedQuantityTake(decimal quantity)
        {
            if (SelectedBin.Code != SelectedLine.FromBinCode)
            {
                AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentBin);
                return;
            }

            if ((SelectedLicensePlate?.Id ?? "") != SelectedLine.FromLicensePlateId)
            {
                AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentLicensePlate);
                return;
            }

            if (SelectedLine.QtyPlaced > quantity)
            {
                AlertHelper.ShowError(WarehouseStrings.QuantityHasAlreadyBeenPlaced);
                return;
            }

            // Save updated line to Realm
            _realm.Write(() =>
            {
                SelectedLine.QtyTaken = quantity;
                SelectedLine.Modified = true;
                SelectedLine.Completed = SelectedLine.QtyPlaced == SelectedLine.QtyTaken;
            });
        }

        /// <summary>
        /// Returns stock in the bin and plate for this line's item, variant, lot and serial, minus
        /// what other lines with the same origin took. A bin other than the line's source gives 0.
        /// </summary>
        public decimal GetStockAvailable(AdHocMovement line, string binCode, string licensePlateId)
        {
            if (line.FromBinCode != binCode)
                return 0;

            decimal contentsInBin = GetBinContentsFor(line, binCode, licensePlateId).Sum(bc => bc.Quantity);
            var linesWithSameOrigin = GetOtherLinesWithSameOrigin(line).ToList();
            decimal linesTaken = linesWithSameOrigin.Sum(ln => ln.QtyTaken);

            return contentsInBin - linesTaken;
        }

        public List<BinContent> GetBinContentsFor(AdHocMovement line, string binCode, string licensePlateId)
        {
            // Null plates are turned into an empty string so the helper matches loose stock the
            // same way take lines store it.
            licensePlateId = licensePlateId ?? "";
            BinHelper binHelper = new BinHelper();
            return binHelper.GetBinContentsForItem(binCode, line.ItemNo, line.VariantCode, line.LotNo, line.SerialNo, licensePlateId);
        }
        #endregion

        /// <summary>
        /// Static, so the queued server entry numbers are shared by every instance and outlive the
        /// page until a successful send clears them.
        /// </summary>
        public static List<int> DeletedLines { get; set; } = new List<int>();

        /// <summary>
        /// The lines that have been updated locally and need to be updated to the server might have been
        /// deleted in the server.
        /// If we receive this lines, we have to remove them locally, otherwise when we send the modified
        /// ones they may try to update the 'deleted' lines breaking the synch
        /// </summary>
        public void RemoveLinesPendingDeletion()
        {
            if (!DeletedLines.Any())
                return;

            // All queued entries are removed in one transaction. The IsValid check skips objects
            // that were already removed, and entries not found locally are ignored.
            using (var trans = _realm.BeginWrite())
            {
                foreach (var entryNo in DeletedLines)
                {
                    var ln = _realm.All<AdHocMovement>().FirstOrDefault(item => item.ServerEntryNo == entryNo);
                    if (ln != null && ln.IsValid)
                        _realm.Remove(ln);
                }

                trans.Commit();
            }
        }

        #region Clean up

        /// <summary>
        /// Run when the page is popped. Selection is cleared first so no bound property reads a
        /// line that the cleanup removes.
        /// </summary>
        public async Task CleanUpAsync()
        {
            SelectedLine = null;
            await DeleteEmptyLinesAsync();
            await CollapseLinesWithNoQtyToPlaceAsync();
        }

        /// <summary>
        /// Delete the lines where nothing has been placed nor taken
        /// </summary>
        private async Task DeleteEmptyLinesAsync()
        {
            // Removes lines with nothing taken that were never sent to the server, in every
            // location; DeleteLines clears the selection first.
            await _realm.WriteAsync(tmpRealm =>
            {
                var lines = tmpRealm.All<AdHocMovement>().Where(mov => mov.QtyTaken == 0 && mov.ServerEntryNo == 0);
                DeleteLines(lines, tmpRealm);
            });
        }

        /// <summary>
        /// Search for lines which have no quantity placed. Add their quantity to the
        /// line taken from the same source (same item, bin, LP, etc) and delete them
        /// </summary>
        private async Task CollapseLinesWithNoQtyToPlaceAsync()
        {
            // Each unplaced line hands its taken quantity to a placed sibling with the same
            // origin. Afterwards the live query is evaluated again, and every line still with
            // nothing placed is removed.
            await _realm.WriteAsync(tmpRealm =>
            {
                var query = tmpRealm.All<AdHocMovement>().Where(mov => mov.QtyPlaced == 0);
                var lines = query.ToList();

                foreach (var line in lines)
                {
                    // The sibling is looked up on the callback's realm, because objects from the
                    // main realm can't be edited inside this background write.
                    var lineWithSameProps = GetOtherLinesWithSameOrigin(line, tmpRealm).Where(mov => mov.QtyPlaced > 0).FirstOrDefault();
                    if (lineWithSameProps != null)
                    {
                        // Combine quantity and mark as completed
                        lineWithSameProps.QtyTaken += line.QtyTaken;
                        lineWithSameProps.Completed = lineWithSameProps.QtyTaken == lineWithSameProps.QtyPlaced;
                        lineWithSameProps.Modified = true;
                    }
                }

                DeleteLines(query, tmpRealm);
            });
        }
        #endregion
    }
}
