/*
 * Runs a stock-count screen: inventory lines live in the local Realm database, are shown filtered,
 * sorted and grouped, and are selected, created, counted and deleted from scans and taps. A scan
 * flows through OnBarcodeReceived, which tries a bin barcode first, then a license plate barcode,
 * and otherwise resolves the item, finds or creates the matching line for the selected bin and
 * plate, and adds quantity to it. RefreshList rebuilds GroupedInventoryLines from Realm and
 * re-selects the previous line; most operations that change data call it afterwards. Server entry
 * numbers of deleted lines collect in the static DeletedLines list, go to the server with the
 * modified lines in SendToServer, and are purged locally in RefreshFromServer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using MvvmHelpers.Commands;

using Realms;

using Warehouse.Controls;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.LicensePlates;
using Warehouse.Pages.Common;
using Warehouse.Resources;
using Warehouse.Services;
using Warehouse.ViewModels.Info;

namespace Warehouse.ViewModels.Inventory
{
    /// <summary>
    /// Three pieces of selection state decide which line a scan or quantity change affects:
    /// SelectedBin, SelectedLicensePlate and SelectedLine. Changing the plate clears the line, so
    /// code that sets both must set the plate first.
    /// </summary>
    public class InventoryViewModel : WarehouseBaseViewModel
    {
        /// <summary>
        /// Picks the primary sort key and also the grouping key. Bin sorts by BinCode and groups by
        /// bin, or by location when bins are not mandatory. ProductName sorts and groups by
        /// Description.
        /// </summary>
        public enum OrderType
        {
            Bin = 0,
            ProductName = 1
        }

        /// <summary>
        /// All adds no condition beyond the active location. Bin keeps lines whose BinCode is the
        /// selected bin. Pending keeps lines with no server entry number (ServerEntryNo 0) that are
        /// not marked Modified.
        /// </summary>
        public enum FilterType
        {
            All = 0,
            Bin = 1,
            Pending = 2
        }

        private ICommand sortCommand;
        private ICommand filterCommand;
        private ICommand goToSettingsCommand;
        private FilterType filter;
        private OrderType sorting;
        private string binFilter;
        private Bin selectedBin;
        private LicensePlate _selectedLicensePlate;
        private InventoryLine selectedLine;
        private ICommand refreshCommand;
        private bool isRefreshing;
        /// <summary>
        /// Result of the last RefreshList. The constructor calls RefreshList before anything reads
        /// it, and InventoryLines, QuantityWidth and DoSelectLine all depend on it.
        /// </summary>
        private List<IGrouping<string, InventoryLine>> _groupedInventoryLines;
        private ICommand barcodeCommand;
        private ICommand sendToServerCommand;
        private ICommand deleteLineCommand;
        private ICommand deleteSelectedLineCommand;
        private ICommand goToBinContentsCommand;
        private ICommand goToItemInfoCommand;
        private ICommand goToSelectedItemInfoCommand;
        /// <summary>
        /// Starts as ScanToStart. RefreshList switches it to SelectedFilters as soon as the
        /// location has any line, so an empty list can tell "nothing counted yet" apart from
        /// "filters hide everything".
        /// </summary>
        private EmptyListType _emptyListType = EmptyListType.ScanToStart;

        /// <summary>
        /// Commands are created first. The list is then built from local data so the screen has
        /// content at once. The download is started with a loading overlay and without force, and
        /// it is not awaited, so the constructor returns while it runs and the refresh at its end
        /// replaces the list.
        /// </summary>
        public InventoryViewModel()
        {
            BarcodeCommand = new AsyncCommand<Barcode>(OnBarcodeReceived);
            DeleteLineCommand = new Command<InventoryLine>(DeleteLine);
            DeleteSelectedLineCommand = new Command(() => DeleteLine(SelectedLine));
            SendToServerCommand = new AsyncCommand(SendToServer);
            SortCommand = new AsyncCommand(OnSelectOrder);
            FilterCommand = new AsyncCommand(OnSelectFilter);
            // Pull-to-refresh: passes no overlay, so IsRefreshing drives the list's own spinner,
            // and forces the download.
            RefreshCommand = new AsyncCommand(async () => await RefreshFromServer(false, true));
            GoToBinContentsCommand = new Command(GoToBinContents);
            GoToSettingsCommand = new AsyncCommand(GoToSettings);
            GoToItemInfoCommand = new Command<InventoryLine>(GoToItemInfo);
            GoToSelectedItemInfoCommand = new Command(() => GoToItemInfo(SelectedLine));
            RefreshList();
            RefreshFromServer(true, false);
            SelectedBin = ActiveLocation.DefaultBin;
        }
        
        /// <summary>
        /// Pushes the item info page with the line's item number; the line is dereferenced
        /// directly.
        /// </summary>
        private void GoToItemInfo(InventoryLine line)
        {
            CoreMethods.PushPageModel<ItemInfoViewModel>(line.ItemNo);
        }

        /// <summary>
        /// showLoadingIndicator picks one of two progress displays: true shows the modal loading
        /// dialog and leaves IsRefreshing false; false sets IsRefreshing for the spinner. The
        /// cleanup sits after the catch, so the dialog is hidden and IsRefreshing reset whether the
        /// download succeeds or fails. Errors are only shown, not rethrown.
        /// </summary>
        private async Task RefreshFromServer(bool showLoadingIndicator, bool force)
        {
            if (showLoadingIndicator)
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }
            IsRefreshing = !showLoadingIndicator;

            try
            {
                await _services.DownloadAssignedInventory(force);
                // Drops any local line whose server entry number is still queued in DeletedLines,
                // such as one the download has just written back, before the list is rebuilt.
                RemoveLinesPendingDeletion();
                RefreshList();
            }
            catch (Exception ex)
            {
                AlertHelper.ShowError(ex.Message);
            }

            if (showLoadingIndicator)
            {
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            IsRefreshing = false;
        }

        /// <summary>
        /// Builds the list in a fixed order: location, then filter, then sort, then grouping. The
        /// previously selected line is captured first and re-selected last, so SelectedLine points
        /// at the instance inside the new groups instead of the replaced one.
        /// </summary>
        public void RefreshList()
        {
            InventoryLine previousSelection = SelectedLine;
            IQueryable<InventoryLine> query = _realm.All<InventoryLine>()
                .Where(inv => inv.LocationCode == AppSettings.ActiveLocationCode);
            query = SetListFilter(query);
            query = SetListOrder(query);
            GroupedInventoryLines = SetGrouping(query);
            // Counts every line of the location regardless of the filter, so the empty-list
            // message depends on whether anything exists, not on what is visible.
            bool hasInventoryLinesForLocation = _realm.All<InventoryLine>().Where(il => il.LocationCode == ActiveLocation.Code).Any();
            EmptyListType = hasInventoryLinesForLocation ? EmptyListType.SelectedFilters : EmptyListType.ScanToStart;
            DoSelectLine(previousSelection);
        }

        /// <summary>
        /// Does nothing when no bin is selected.
        /// </summary>
        public void GoToBinContents()
        {
            if (SelectedBin != null)
            {
                CoreMethods.PushPageModel<StockInfoViewModel>(SelectedBin);
            }
        }

        /// <summary>
        /// A cancelled sheet returns a result that matches neither option, so the sorting stays the
        /// same; the list is still rebuilt in that case.
        /// </summary>
        public async Task OnSelectOrder()
        {
            string result = await CoreMethods.DisplayActionSheet(
                WarehouseStrings.Organize,
                WarehouseStrings.Cancel,
                null,
                WarehouseStrings.Bins,
                WarehouseStrings.ProductName);
            if (result == WarehouseStrings.Bins) { SelectedSorting = OrderType.Bin; }
            if (result == WarehouseStrings.ProductName) { SelectedSorting = OrderType.ProductName; }
            RefreshList();
        }

        public async Task OnSelectFilter()
        {
            FilterType currentFilter = SelectedFilter;
            string result = await CoreMethods.DisplayActionSheet(
                WarehouseStrings.Filter,
                WarehouseStrings.Cancel,
                null,
                WarehouseStrings.All,
                WarehouseStrings.SelectedBin,
                WarehouseStrings.Pending);
            if (result == WarehouseStrings.All) { SelectedFilter = FilterType.All; }
            if (result == WarehouseStrings.SelectedBin) { SelectedFilter = FilterType.Bin; }
            if (result == WarehouseStrings.Pending) { SelectedFilter = FilterType.Pending; }
            if (currentFilter != SelectedFilter) { RefreshList(); }  // Only refresh when the filter was changed
        }

        /// <summary>
        /// A Bin filter with no selected bin is switched back to All, with an error shown, before
        /// the switch runs. The Bin arm reads SelectedBin.Code and would fail on a null bin. The
        /// default arm repeats the location condition already applied by RefreshList, so All adds
        /// no further restriction.
        /// </summary>
        private IQueryable<InventoryLine> SetListFilter(IQueryable<InventoryLine> query)
        {
            if (SelectedFilter == FilterType.Bin && SelectedBin == null)
            {
                SelectedFilter = FilterType.All;
                AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
            }

            query = SelectedFilter switch
            {
                FilterType.Bin => query.Where(inv => inv.BinCode == SelectedBin.Code),
                FilterType.Pending => query.Where(inv => inv.ServerEntryNo == 0 && !inv.Modified),
                _ => query.Where(inv => inv.LocationCode == AppSettings.ActiveLocationCode)
            };
            return query;
        }

        private IQueryable<InventoryLine> SetListOrder(IQueryable<InventoryLine> query)
        {
            // Primary key is Description or BinCode, then LineNo, LotNo and SerialNo. Example with
            // bin sorting: lines (B2, 1), (B1, 5), (B1, 3) come out as (B1, 3), (B1, 5), (B2, 1).
            IOrderedQueryable<InventoryLine> orderedList = SelectedSorting == OrderType.ProductName
                ? query.OrderBy(nam => nam.Description)
                : query.OrderBy(ubi => ubi.BinCode);
            query = orderedList.ThenBy(ln => ln.LineNo).ThenBy(ln => ln.LotNo).ThenBy(ln => ln.SerialNo);
            return query;
        }

        /// <summary>
        /// ToList runs the Realm query so the rest works on an in-memory list. License plate
        /// contents are moved next to their header lines, and then the list is grouped. LINQ
        /// GroupBy keeps groups in order of first appearance and keeps element order inside each
        /// group, so the sort survives. When bins are not mandatory every line shares the location
        /// code, which gives a single group.
        /// </summary>
        private List<IGrouping<string, InventoryLine>> SetGrouping(IQueryable<InventoryLine> query)
        {
            List<InventoryLine> groupedByLicensePlate = GroupByLicensePlate(query.ToList());
            return SelectedSorting == OrderType.ProductName
                ? groupedByLicensePlate.GroupBy(il => il.Description).ToList()
                : groupedByLicensePlate.GroupBy(il => ActiveLocation.BinMandatory ? il.BinCode : il.LocationCode).ToList();
        }
        
        
        /// <summary>
        /// Returns the list unchanged when license plates are off. Otherwise it visits lines that
        /// carry a LicensePlateId, ordered by that id, so lines of one plate come in a row. For
        /// each one it finds the header line, which is the container line whose SerialNo is the
        /// plate id. If no header exists it creates and stores one. It then moves the line to the
        /// header's current index with the list's Move helper. Lines whose header cannot be found
        /// or created stay where they are.
        /// </summary>
        private List<InventoryLine> GroupByLicensePlate(List<InventoryLine> lines)
        {
            if (!AppSettings.LicensePlatesEnabled) { return lines; }

            List<InventoryLine> sortedLines = lines.Where(ln => !string.IsNullOrEmpty(ln.LicensePlateId)).OrderBy(ln => ln.LicensePlateId).ToList();
            InventoryLine lastHeader = null;

            foreach (InventoryLine line in sortedLines)
            {
                // Compares the current header's own LicensePlateId with the line's plate id; when
                // they differ, the header is searched for again in the given list.
                if (lastHeader?.LicensePlateId != line.LicensePlateId)
                {
                    lastHeader = lines.FirstOrDefault(ln => ln.IsContainer && ln.SerialNo == line.LicensePlateId);
                    if (lastHeader == null)
                    {
                        lastHeader = AddLicensePlateFor(line, lines);
                    }
                }
                if (lastHeader != null)
                {
                    int headerIndex = lines.IndexOf(lastHeader);
                    lines.Move(line, headerIndex);
                }
            }
            return lines;
        }

        /// <summary>
        /// Returns null when the plate is not in Realm or its type cannot be found. Otherwise the
        /// new container line is written to Realm under a fresh GUID id, which is a side effect of
        /// building the list. It is also appended to the list so that IndexOf in the caller can
        /// find it.
        /// </summary>
        private InventoryLine AddLicensePlateFor(InventoryLine line, List<InventoryLine> list)
        {
            LicensePlate licensePlate = _realm.Find<LicensePlate>(line.LicensePlateId);
            if (licensePlate == null) { return null; }
            InventoryLine licensePlateLine = CreateLine(licensePlate, line.BinCode);
            if (licensePlateLine == null) { return null; }
            _realm.Write(() => _realm.Add(licensePlateLine, update:false));
            list.Add(licensePlateLine);
            return licensePlateLine;
        }

        /// <summary>
        /// A null line is ignored. Lines with a BatchLineNo are refused with an error.
        /// deletingSelected is read before Remove, because a removed Realm object can no longer be
        /// read. Lines known to the server (ServerEntryNo above 0) are queued in DeletedLines, and
        /// the next send deletes them there.
        /// </summary>
        public void DeleteLine(InventoryLine line)
        {
            if (line == null) { return; }
            if (line.BatchLineNo != 0)
            {
                AlertHelper.ShowError(WarehouseStrings.AssignedLineDeletionNotAllowed);
                return;
            }
            bool deletingSelected = SelectedLine?.Id == line.Id;
            if (line.ServerEntryNo > 0) { DeletedLines.Add(line.ServerEntryNo); }
            using (var transaction = _realm.BeginWrite())
            {
                _realm.Remove(line);
                transaction.Commit();
            }
            if (deletingSelected) { SelectedLine = null; }
            RefreshList();
        }

        /// <summary>
        /// Needs the user to confirm with Send. The deletions go first, then the Modified lines.
        /// DeletedLines is cleared only when both calls succeed, so after a failure the queue is
        /// kept for the next attempt. A forced refresh with the loading dialog follows whether the
        /// send worked or not.
        /// </summary>
        private async Task SendToServer()
        {
            string result = await CoreMethods.DisplayActionSheet(WarehouseStrings.WhatDoYouWantToDo, WarehouseStrings.Cancel, null, WarehouseStrings.Send);
            if (result != WarehouseStrings.Send) { return; }
            // Clears the selection so no line object stays selected across the refresh that
            // follows, which may delete or replace lines.
            SelectedLine = null;
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(WarehouseStrings.SendingData);
            var modifiedLines = _realm.All<InventoryLine>().Where(inv => inv.Modified).ToList();
            try
            {
                await _services.DeleteInventoryBuffer(DeletedLines);
                await _services.Send(modifiedLines);
                DeletedLines.Clear();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert(WarehouseStrings.Error, ex.Message, WarehouseStrings.Accept);
            }
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            await RefreshFromServer(true, true);
        }

        /// <summary>
        /// Order matters. A bin barcode is tried first. A license plate barcode is tried next; it
        /// may rewrite the barcode into a container barcode and return false so the item path below
        /// continues. isBinBarcode is also true when an existing plate line was selected.
        /// AddQuantityOnBarcodeRead works on whatever SelectedLine holds after SelectItem.
        /// </summary>
        public async Task OnBarcodeReceived(Barcode barcode)
        {
            bool isBinBarcode = HandleBinBarcode(barcode);
            if (!isBinBarcode) { isBinBarcode = await HandleLicensePlateBarcode(barcode); }
            if (isBinBarcode) { return; }

            bool updated = await BarcodeHelper.UpdateItemValues(barcode);
            if (updated)
            {
                await SelectItem(barcode);
                AddQuantityOnBarcodeRead(barcode);
            }
            else
            {
                AlertHelper.ShowError(WarehouseStrings.UnknownBarcode);
            }
        }

        /// <summary>
        /// Acts only when the location makes bins mandatory. Selecting a bin clears the plate,
        /// which in turn clears the selected line. It also switches the filter to Bin and rebuilds
        /// the list, so the screen then shows only that bin.
        /// </summary>
        protected bool HandleBinBarcode(Barcode barcode)
        {
            Bin bin = ActiveLocation.BinMandatory ? BarcodeHelper.GetBin(barcode) : null;
            if (bin == null) { return false; }
            SelectedBin = bin;
            SelectedLicensePlate = null;
            SelectedFilter = FilterType.Bin;
            if (AppSettings.LicensePlatesEnabled)
            {
                UpdateBinContents(SelectedBin);
            }
            RefreshList();
            return true;
        }

        /// <summary>
        /// Needs plates enabled and a bin selected. The container-line search covers all lines in
        /// Realm, not only the current bin or location. When no line exists yet, the barcode is
        /// turned into a container barcode for the plate's item and returns false, so
        /// OnBarcodeReceived goes on to create the container line through SelectItem and
        /// AddLineToList.
        /// </summary>
        protected async Task<bool> HandleLicensePlateBarcode(Barcode barcode)
        {
            if (!AppSettings.LicensePlatesEnabled || SelectedBin == null) { return false; }
            LicensePlate licensePlate = await BarcodeHelper.GetLicensePlate(barcode, SelectedBin);
            if (licensePlate == null) { return false; }

            //First test if the license plate was already added to the inventory list.
            InventoryLine implicitLine = _realm.All<InventoryLine>().FirstOrDefault(il => il.IsContainer && il.SerialNo == licensePlate.Id);
            if (implicitLine == null) // The License Plate barcode was not already added to the list.
            {
                barcode.ItemNo = licensePlate.ItemNo;
                barcode.SerialNo = licensePlate.Id;
                barcode.IsContainer = true;
                return false;
            }
            else // The License Plate Barcode was scanned. Now we need to update the selected license plate
                 // i.e. select the line immediately.
            {
                DoSelectLine(implicitLine);
                SelectedLicensePlate = licensePlate;
                return true;
            }
        }

        /// <summary>
        /// Candidates match item, lot, serial, variant and location. From those it picks the one in
        /// the selected bin with no plate (empty or null LicensePlateId) or on the selected plate.
        /// If none matches, a line is created, which can return null. For a container line the
        /// plate is set before DoSelectLine, because setting SelectedLicensePlate clears
        /// SelectedLine.
        /// </summary>
        public async Task<InventoryLine> SelectItem(Barcode barcode)
        {
            if (SelectedBin == null)
            {
                AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
                return null;
            }
            if (barcode.TrackingPending) { return null; }   // wait for tracking info
            List<InventoryLine> lines = GetLineQueryFor(barcode).ToList();
            InventoryLine line = SelectedLicensePlate == null
                ? lines.FirstOrDefault(inv => inv.BinCode == SelectedBin.Code && (inv.LicensePlateId == "" || inv.LicensePlateId == null))
                : lines.FirstOrDefault(inv => inv.BinCode == SelectedBin.Code && inv.LicensePlateId == SelectedLicensePlate.Id);
            if (line == null) { line = await AddLineToList(barcode); }
            if (line != null && line.IsContainer) { SelectedLicensePlate = await new LicensePlateHelper().FindLicensePlate(line.SerialNo); }
            DoSelectLine(line);
            return SelectedLine;
        }

        /// <summary>
        /// Returns early only when both the selection and the barcode are null. The new total is
        /// assigned through SelectedQuantity, whose setter writes it to the selected line through
        /// SetSelectedLineQuantity.
        /// </summary>
        private void AddQuantityOnBarcodeRead(Barcode barcode)
        {
            if (SelectedLine == null && barcode == null) { return; }
            // The scan is counted in the line's unit, whose factor is known from the item's barcodes.
            var line = SelectedLine;
            // Uses the factor of the ItemBarcode row for the line's item and unit, and falls back
            // to 1 when no line is selected or no row matches. Example: a line counted in a unit
            // whose row has QtyPerUnitOfMeasure 12 passes 12; with no such row it passes 1.
            var qtyPerUnitOfMeasure = line == null ? 1 : _realm.All<ItemBarcode>().FirstOrDefault(ib => ib.ItemNo == line.ItemNo && ib.UnitOfMeasureCode == line.UnitOfMeasureCode)?.QtyPerUnitOfMeasure ?? 1;
            SelectedQuantity = BarcodeHelper.AddQuantity(SelectedQuantity, qtyPerUnitOfMeasure, barcode);
        }

        /// <summary>
        /// Refused when the location allows counting only assigned lines. Container barcodes build
        /// a plate header line; other barcodes build an item line. A created line is stored and the
        /// list rebuilt, so DoSelectLine in SelectItem can find it inside the new groups.
        /// </summary>
        private async Task<InventoryLine> AddLineToList(Barcode barcode)
        {
            if (ActiveLocation.InventoryOnlyAssigned)
            {
                AlertHelper.ShowError(WarehouseStrings.Permissions);
                return null;
            }

            InventoryLine newLine = null;
            if (barcode.IsContainer)
            {
                newLine = await CreateLicensePlateInventoryLine(barcode);
            }
            else
            {
                newLine = CreateLine(barcode);
            }
            if (newLine != null)
            {
                _realm.Write(() => _realm.Add(newLine, update: false));
                RefreshList();
            }
            return newLine;
        }

        /// <summary>
        /// Refuses a plate that already has a container line anywhere, and names the bin it is in.
        /// A known plate takes its type from the plate record. An unknown plate gets its type from
        /// the LicensePlateType rows for the barcode's item.
        /// </summary>
        private async Task<InventoryLine> CreateLicensePlateInventoryLine(Barcode barcode)
        {
            LicensePlateHelper helper = new LicensePlateHelper();
            LicensePlateType type = null;
            LicensePlate licensePlate = null;

            var alreadyInBuffer = _realm.All<InventoryLine>().FirstOrDefault(il => il.IsContainer && il.SerialNo == barcode.SerialNo);
            if (alreadyInBuffer != null)
            {
                AlertHelper.ShowError(string.Format(WarehouseStrings.LicensePlateAlreadyAssignedToADifferentBin, barcode.SerialNo, alreadyInBuffer.BinCode));
                return null;
            }

            try
            {
                licensePlate = await helper.FindLicensePlate(barcode.SerialNo);
            }
            catch { } // If the item is unknown.(even on server) the exception would be thrown. Proceed nonetheless

            if (licensePlate != null)
            {
                return CreateLine(licensePlate, SelectedBin.Code);
            }

            var typeQuery = _realm.All<LicensePlateType>();
            var potentialTypes = typeQuery.Where(lpt => lpt.ItemNo == barcode.ItemNo).ToList();

            // The type is used only when exactly one matches. With zero or several, for example
            // two types sharing the item, type is null, so CreateLine returns null and no line is
            // created.
            type = potentialTypes.Count == 1
                ? potentialTypes.First()
                : null;

            return CreateLine(type, barcode.SerialNo, SelectedBin.Code);
        }
        
        /// <summary>
        /// Builds an unsaved item line in the selected bin with a new GUID id. It is marked
        /// Modified so SendToServer picks it up, and it goes on the selected plate, or "" when no
        /// plate is selected. When the barcode gives no unit, the unit falls back to the item's
        /// put-away unit on advanced locations (when it is set), else to the base unit. If the item
        /// is missing, the unit stays "".
        /// </summary>
        private InventoryLine CreateLine(Barcode barcode)
        {
            // LineNo continues from the highest LineNo in Realm across all locations. Example:
            // highest 7 gives 8, and an empty table gives 1.
            InventoryLine lastLine = _realm.All<InventoryLine>().OrderByDescending(rl => rl.LineNo).FirstOrDefault();
            int nextLineNo = lastLine != null ? lastLine.LineNo : 0;
            var guid = Guid.NewGuid();
            InventoryLine newLine = new InventoryLine
            {
                Id = $"{guid}",
                LotNo = barcode.LotNo,
                SerialNo = barcode.SerialNo,
                ItemNo = barcode.ItemNo,
                BinCode = SelectedBin.Code,
                LicensePlateId = SelectedLicensePlate?.Id ?? "",
                VariantCode = barcode.VariantCode,
                Description = barcode.Description,
                LocationCode = AppSettings.ActiveLocationCode,
                UnitOfMeasureCode = barcode.UnitOfMeasureCode ?? "",
                Modified = true,
                LineNo = nextLineNo + 1
            };

            if (newLine.UnitOfMeasureCode == "")
            {
                Item item = _realm.Find<Item>(newLine.ItemNo);
                if (item != null)
                {
                    newLine.UnitOfMeasureCode = ActiveLocation.Advanced && !string.IsNullOrEmpty(item.PutAwayUnifOfMeasure)
                                            ? item.PutAwayUnifOfMeasure
                                            : item.BaseUnitOfMeasure;
                }
            }
            return newLine;
        }

        /// <summary>
        /// Resolves the plate's type by id; a missing type makes the overload below return null.
        /// </summary>
        private InventoryLine CreateLine(LicensePlate licensePlate, string binCode)
        {
            var type = _realm.Find<LicensePlateType>(licensePlate.LicensePlateTypeId);
            return CreateLine(type, licensePlate.Id, binCode);
        }

        /// <summary>
        /// Returns null for a missing type or an empty plate number. The result is a plate header:
        /// IsContainer is true and SerialNo holds the plate number. GroupByLicensePlate,
        /// HandleLicensePlateBarcode and CreateLicensePlateInventoryLine look headers up by exactly
        /// these two fields.
        /// </summary>
        private InventoryLine CreateLine(LicensePlateType type, string licensePlateNo, string binCode)
        {
            if (type == null || string.IsNullOrEmpty(licensePlateNo) ) { return null; }

            InventoryLine lastLine = _realm.All<InventoryLine>().OrderByDescending(rl => rl.LineNo).FirstOrDefault();
            int nextLineNo = lastLine != null ? lastLine.LineNo : 0;
            var guid = Guid.NewGuid();
            return new InventoryLine
            {
                Id = $"{guid}",
                LotNo = "",
                SerialNo = licensePlateNo,
                ItemNo = type.ItemNo,
                BinCode = binCode,
                VariantCode = "",
                Description = type.ItemDescription,
                LocationCode = AppSettings.ActiveLocationCode,
                UnitOfMeasureCode = type.UnitOfMeasureCode,
                IsContainer = true,
                LicensePlateTypeCode = type.Id,
                Modified = true,
                LineNo = nextLineNo + 1
            };
        }

        /// <summary>
        /// Exact match on tracking fields and the active location only; SelectItem narrows the
        /// result by bin and plate.
        /// </summary>
        private IQueryable<InventoryLine> GetLineQueryFor(Barcode barcode)
        {
            return _realm.All<InventoryLine>().Where(rl =>
                rl.ItemNo == barcode.ItemNo &&
                rl.LotNo == barcode.LotNo &&
                rl.SerialNo == barcode.SerialNo &&
                rl.VariantCode == barcode.VariantCode &&
                rl.LocationCode == AppSettings.ActiveLocationCode);
        }

        /// <summary>
        /// Every guard leaves the stored value untouched: a line must be selected, a bin selected,
        /// and that bin must be the line's bin. A line on a plate is only changed while that same
        /// plate is selected. Negative input is stored as 0, so -3 becomes 0. The change and the
        /// Modified flag are written together in one Realm write transaction.
        /// </summary>
        public void SetSelectedLineQuantity(decimal quantity)
        {
            if (SelectedLine == null) { return; }
            if (SelectedBin == null)
            {
                AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
                return;
            }
            if (SelectedBin.Code != SelectedLine.BinCode)
            {
                AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentBin);
                return;
            }

            if (!string.IsNullOrEmpty(SelectedLine.LicensePlateId))
            {
                string selectedLineLicensePlateId = SelectedLine.LicensePlateId;
                if (selectedLineLicensePlateId != SelectedLicensePlate?.Id)
                {
                    AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentLicensePlate);
                    return;
                }
            }


            if (quantity < 0) { quantity = 0; }

            _realm.Write(() =>
            {
                SelectedLine.QuantityVerified = quantity;
                SelectedLine.Modified = true;
            });
        }

        /// <summary>
        /// This method will delete line from realm. Intended to get called from a different realm instance
        /// after successful DeleteInventoryBuffer() call to remove lines pending delete from local data too.
        /// </summary>
        public static void RemoveLinesPendingDeletion()
        {
            // Empty queue returns before any write. All removals share one transaction. Missing or
            // already invalid lines are skipped. The queue itself is not cleared here;
            // SendToServer clears it after a successful send.
            var realm = Realms.Realm.GetInstance(App.RealmConfig);
            if (!DeletedLines.Any()) { return; }

            using (var transaction = realm.BeginWrite())
            {
                foreach (int entryNo in DeletedLines)
                {
                    var line = realm.All<InventoryLine>().FirstOrDefault(ln => ln.ServerEntryNo == entryNo);
                    if (line != null && line.IsValid)
                    {
                        realm.Remove(line);
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Null or deleted (invalid) lines clear the selection. Otherwise it looks for the line
        /// with the same Id in the group keyed by its BinCode, so the selected object is the one in
        /// GroupedInventoryLines. If the groups are not keyed by bin the lookup finds nothing and
        /// the passed object is used. Setting null first makes the setter raise its notifications
        /// even when the new value equals the current one.
        /// </summary>
        private void DoSelectLine(InventoryLine line)
        {
            if (line == null || !line.IsValid)
            {
                SelectedLine = null;
                return;
            }

            IGrouping<string, InventoryLine> group = GroupedInventoryLines.FirstOrDefault(grp => grp.Key == line.BinCode);
            InventoryLine actualLine = group?.FirstOrDefault(ln => ln.Id == line.Id);

            SelectedLine = null;
            SelectedLine = actualLine ?? line;
        }
        
        /// <summary>
        /// Flattens the groups in display order into a new list on every read.
        /// </summary>
        public List<InventoryLine> InventoryLines
        {
            get
            {
                return GroupedInventoryLines.SelectMany(grp => grp).ToList();
            }
        }

        /// <summary>
        /// Bin codes are shown per line when sorting by product, because the group headers then
        /// carry descriptions; descriptions are shown per line when sorting by bin.
        /// </summary>
        public bool ShowBinCode => SelectedSorting == OrderType.ProductName;
        public bool ShowItemDescription => SelectedSorting == OrderType.Bin;
        /// <summary>
        /// QuantityExpected is nullable, so Max gives null for an empty list and becomes 0.
        /// QuantityVerified is cast to nullable so that Max on an empty list also gives null
        /// instead of throwing. Example: expected max 120 and verified max 95 give a width for 120,
        /// with the flag true because expected quantities exist.
        /// </summary>
        public decimal QuantityWidth
        {
            get
            {
                decimal max = InventoryLines.Max(rl => rl.QuantityExpected) ?? 0;
                decimal maxv = InventoryLines.Max(rl => (decimal?)rl.QuantityVerified) ?? 0;
                decimal actual = Math.Max(max, maxv);
                return GetWidthForQuantityLabel(actual, max != 0);
            }
        }

        /// <summary>
        /// Each command property follows the same pattern: equal values are ignored, otherwise the
        /// field is stored and the change raised.
        /// </summary>
        public ICommand BarcodeCommand
        {
            get => barcodeCommand;
            set
            {
                if (Equals(barcodeCommand, value)) { return; }
                barcodeCommand = value;
                RaisePropertyChanged(nameof(BarcodeCommand));
            }
        }

        public ICommand SortCommand
        {
            get => sortCommand;
            set
            {
                if (Equals(sortCommand, value)) { return; }
                sortCommand = value;
                RaisePropertyChanged(nameof(SortCommand));
            }
        }

        public ICommand FilterCommand
        {
            get => filterCommand;
            set
            {
                if (Equals(filterCommand, value)) { return; }
                filterCommand = value;
                RaisePropertyChanged(nameof(FilterCommand));
            }
        }

        public ICommand GoToSettingsCommand
        {
            get => goToSettingsCommand;
            set
            {
                if (Equals(goToSettingsCommand, value)) { return; }
                goToSettingsCommand = value;
                RaisePropertyChanged(nameof(GoToSettingsCommand));
            }
        }

        /// <summary>
        /// Raises the label and status properties too, since both derive from the filter. Setting
        /// it does not rebuild the list; callers call RefreshList.
        /// </summary>
        public FilterType SelectedFilter
        {
            get => filter;
            set
            {
                if (filter == value) { return; }
                filter = value;
                RaisePropertyChanged(nameof(SelectedFilterLabel));
                RaisePropertyChanged(nameof(SelectedFilterStatus));
                RaisePropertyChanged(nameof(SelectedFilter));
            }
        }

        public string SelectedFilterLabel
        {
            get
            {
                string result = SelectedFilter switch
                {
                    FilterType.All => WarehouseStrings.All,
                    FilterType.Bin => WarehouseStrings.SelectedBin,
                    FilterType.Pending => WarehouseStrings.Pending,
                    _ => ""
                };
                return result;
            }
        }

        /// <summary>
        /// Bin and Pending both show the button as active; All shows no filter.
        /// </summary>
        public FilterButtonStatus SelectedFilterStatus
        {
            get
            {
                var result = SelectedFilter switch
                {
                    FilterType.All => FilterButtonStatus.NoFilter,
                    FilterType.Bin => FilterButtonStatus.FilterSelected,
                    FilterType.Pending => FilterButtonStatus.FilterSelected,
                    _ => FilterButtonStatus.NoFilter
                };
                return result;
            }
        }

        /// <summary>
        /// Also notifies the two column visibility flags that derive from the sorting.
        /// </summary>
        public OrderType SelectedSorting
        {
            get => sorting;
            set
            {
                if (sorting == value) { return; }
                sorting = value;
                RaisePropertyChanged(nameof(ShowBinCode));
                RaisePropertyChanged(nameof(ShowItemDescription));
                RaisePropertyChanged(nameof(SelectedSorting));
            }
        }

        public EmptyListType EmptyListType
        {
            get => _emptyListType;
            set
            {
                if (_emptyListType == value) { return; }
                _emptyListType = value;
                RaisePropertyChanged(nameof(EmptyListType));
            }
        }


        /// <summary>
        /// Ordinal comparison, so values differing only in letter case count as a change.
        /// </summary>
        public string BinFilter
        {
            get => binFilter;
            set
            {
                if (string.Equals(binFilter, value, StringComparison.Ordinal)) { return; }
                binFilter = value;
                RaisePropertyChanged(nameof(BinFilter));
            }
        }

        /// <summary>
        /// Setting the bin neither rebuilds the list nor clears the selected line.
        /// </summary>
        public Bin SelectedBin
        {
            get => selectedBin;
            set
            {
                if (Equals(selectedBin, value)) { return; }
                selectedBin = value;
                RaisePropertyChanged(nameof(SelectedBin));
            }
        }

        /// <summary>
        /// A new plate clears SelectedLine, so the selected line cannot stay on a plate other than
        /// the selected one.
        /// </summary>
        public LicensePlate SelectedLicensePlate
        {
            get => _selectedLicensePlate;
            set
            {
                if (Equals(_selectedLicensePlate, value)) { return; }
                _selectedLicensePlate = value;
                RaisePropertyChanged(nameof(SelectedLicensePlate));
                SelectedLine = null;
            }
        }

        /// <summary>
        /// Raises the properties derived from the line: quantity, deletability and expected
        /// quantity.
        /// </summary>
        public InventoryLine SelectedLine
        {
            get => selectedLine;
            set
            {
                if (Equals(selectedLine, value)) { return; }
                selectedLine = value;
                RaisePropertyChanged(nameof(SelectedQuantity));
                RaisePropertyChanged(nameof(SelectedLineCanBeDeleted));
                RaisePropertyChanged(nameof(QtyExpected));
                RaisePropertyChanged(nameof(SelectedLine));
            }
        }

        public ICommand RefreshCommand
        {
            get => refreshCommand;
            set
            {
                if (Equals(refreshCommand, value)) { return; }
                refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
            }
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            set
            {
                if (isRefreshing == value) { return; }
                isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }
        
        /// <summary>
        /// List does not override Equals, so the comparison is by reference and every new list from
        /// SetGrouping is stored and notified, together with the flat list and the width that
        /// derive from it.
        /// </summary>
        public List<IGrouping<string, InventoryLine>> GroupedInventoryLines
        {
            get { return _groupedInventoryLines; }
            private set
            {
                if (Equals(GroupedInventoryLines, value)) { return; }
                _groupedInventoryLines = value;
                RaisePropertyChanged(nameof(InventoryLines));
                RaisePropertyChanged(nameof(QuantityWidth));
                RaisePropertyChanged(nameof(GroupedInventoryLines));
            }
        }

        public ICommand SendToServerCommand
        {
            get => sendToServerCommand;
            set
            {
                if (Equals(sendToServerCommand, value)) { return; }
                sendToServerCommand = value;
                RaisePropertyChanged(nameof(SendToServerCommand));
            }
        }

        public ICommand DeleteLineCommand
        {
            get => deleteLineCommand;
            set
            {
                if (Equals(deleteLineCommand, value)) { return; }
                deleteLineCommand = value;
                RaisePropertyChanged(nameof(DeleteLineCommand));
            }
        }

        public ICommand DeleteSelectedLineCommand
        {
            get => deleteSelectedLineCommand;
            set
            {
                if (Equals(deleteSelectedLineCommand, value)) { return; }
                deleteSelectedLineCommand = value;
                RaisePropertyChanged(nameof(DeleteSelectedLineCommand));
            }
        }

        /// <summary>
        /// Reads 0 without a selected line. A new value is written only when a line is selected and
        /// its stored quantity differs. PropertyChanged is raised afterwards in every case, so when
        /// a guard rejects or clamps the value the view re-reads what is stored. Example: entering
        /// -5 stores 0 and shows 0.
        /// </summary>
        public decimal SelectedQuantity
        {
            get => SelectedLine?.QuantityVerified ?? 0;
            set
            {
                if (Equals(SelectedQuantity, value)) { return; }
                if (SelectedLine != null && SelectedLine.QuantityVerified != value)
                {
                    SetSelectedLineQuantity(value);
                }
                RaisePropertyChanged(nameof(SelectedQuantity));
            }
        }

        public ICommand GoToBinContentsCommand
        {
            get => goToBinContentsCommand;
            set
            {
                if (Equals(goToBinContentsCommand, value)) { return; }
                goToBinContentsCommand = value;
                RaisePropertyChanged(nameof(GoToBinContentsCommand));
            }
        }
        
        public ICommand GoToItemInfoCommand
        {
            get => goToItemInfoCommand;
            set
            {
                if (Equals(goToItemInfoCommand, value)) { return; }
                goToItemInfoCommand = value;
                RaisePropertyChanged(nameof(GoToItemInfoCommand));
            }
        }

        public ICommand GoToSelectedItemInfoCommand
        {
            get => goToSelectedItemInfoCommand;
            set
            {
                if (Equals(goToSelectedItemInfoCommand, value)) { return; }
                goToSelectedItemInfoCommand = value;
                RaisePropertyChanged(nameof(GoToSelectedItemInfoCommand));
            }
        }

        /// <summary>
        /// Deletable means LineNo is not 0; DeleteLine itself refuses lines with a BatchLineNo.
        /// </summary>
        public bool SelectedLineCanBeDeleted => SelectedLine != null && SelectedLine.LineNo != 0;
        /// <summary>
        /// QuantityExpected is nullable; a missing value or no selection reads as 0.
        /// </summary>
        public decimal QtyExpected => SelectedLine?.QuantityExpected ?? 0;

        /// <summary>
        /// Server entry numbers waiting for deletion. The list is static, so it is shared by every
        /// instance of this view model and by RemoveLinesPendingDeletion, and it lives only in this
        /// static list.
        /// </summary>
        public static List<int> DeletedLines { get; set; } = new List<int>();
    }
}
