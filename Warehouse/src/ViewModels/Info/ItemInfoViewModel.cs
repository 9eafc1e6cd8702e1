/*
 * Backs the item information screen, which shows one item's bin stock, barcodes and open warehouse
 * document lines. ShowInfoForItem sets ItemNo, looks up the Item in the local Realm, then runs
 * three server downloads at once; each download is followed by a re-query of the Realm that builds
 * grouped lists for binding. ItemNo and AppSettings.ActiveLocationCode filter every query, so
 * ItemNo must be set before any refresh runs. When a download throws, the screen keeps its
 * previous list, raises a cached-data flag, and may store the error text for
 * ShowConnectionErrorMessageCommand. Scanning another item's barcode reloads the whole screen for
 * that item.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Realms;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Info
{
    /// <summary>
    /// Every property setter returns early when the value is unchanged, so PropertyChanged is
    /// raised only on a real change.
    /// </summary>
    public class ItemInfoViewModel : WarehouseBaseViewModel
    {
        #region Properties

        /// <summary>
        /// The item number shown on screen and the filter key for every Realm query and server
        /// download in this class; compared ordinally, so a change in case alone counts as a new
        /// value.
        /// </summary>
        private string _itemNo;
        public string ItemNo
        {
            get => _itemNo;
            set
            {
                if (string.Equals(_itemNo, value, StringComparison.Ordinal))
                {
                    return;
                }

                _itemNo = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Null when the item number has no matching Item in the local Realm;
        /// RefreshItemBarcodeList then adds no GTIN entry.
        /// </summary>
        private Item _item;
        public Item Item
        {
            get => _item;
            set
            {
                if (Equals(_item, value))
                {
                    return;
                }

                _item = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Falls back to the item number when no Item was found, so the header never shows an empty
        /// name.
        /// </summary>
        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal))
                {
                    return;
                }

                _description = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Rebuilt as a new list on every refresh; Equals on two List instances compares
        /// references, so each rebuild raises PropertyChanged even if the contents match.
        /// </summary>
        private List<GroupedItemInfoStock> _groupedBinContents;
        public List<GroupedItemInfoStock> GroupedBinContents
        {
            get => _groupedBinContents;
            set
            {
                if (Equals(GroupedBinContents, value))
                {
                    return;
                }

                _groupedBinContents = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Barcodes grouped by item and variant through ItemGroupComparer, sorted by Code before
        /// grouping.
        /// </summary>
        private List<IGrouping<ItemGroup, Models.ItemBarcode>> _groupedItemBarcode;
        public List<IGrouping<ItemGroup, Models.ItemBarcode>> GroupedItemBarcode
        {
            get => _groupedItemBarcode;
            set
            {
                if (Equals(GroupedItemBarcode, value))
                {
                    return;
                }

                _groupedItemBarcode = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The three refreshing flags are only ever cleared in this class, at the end of the
        /// matching server refresh on both the success and failure paths, so a bound refresh
        /// indicator stops once the download ends.
        /// </summary>
        private bool _binContentsRefreshing;
        public bool BinContentsRefreshing
        {
            get => _binContentsRefreshing;
            set
            {
                if (_binContentsRefreshing == value)
                {
                    return;
                }

                _binContentsRefreshing = value;
                RaisePropertyChanged();
            }
        }

        private bool _itemBarcodesRefreshing;
        public bool ItemBarcodesRefreshing
        {
            get => _itemBarcodesRefreshing;
            set
            {
                if (_itemBarcodesRefreshing == value)
                {
                    return;
                }

                _itemBarcodesRefreshing = value;
                RaisePropertyChanged();
            }
        }

        private bool _documentListRefreshing;
        public bool DocumentListRefreshing
        {
            get => _documentListRefreshing;
            set
            {
                if (_documentListRefreshing == value)
                {
                    return;
                }

                _documentListRefreshing = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The three refresh commands pass false, so no modal loading dialog covers the list being
        /// refreshed.
        /// </summary>
        private ICommand _binContentsRefreshCommand;
        public ICommand BinContentsRefreshCommand
        {
            get => _binContentsRefreshCommand;
            set
            {
                if (Equals(_binContentsRefreshCommand, value))
                {
                    return;
                }

                _binContentsRefreshCommand = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _itemBarcodesRefreshCommand;
        public ICommand ItemBarcodesRefreshCommand
        {
            get => _itemBarcodesRefreshCommand;
            set
            {
                if (Equals(_itemBarcodesRefreshCommand, value))
                {
                    return;
                }

                _itemBarcodesRefreshCommand = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _documentsRefreshCommand;
        public ICommand DocumentsRefreshCommand
        {
            get => _documentsRefreshCommand;
            set
            {
                if (Equals(_documentsRefreshCommand, value))
                {
                    return;
                }

                _documentsRefreshCommand = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _barcodeCommand;
        public ICommand BarcodeCommand
        {
            get => _barcodeCommand;
            set
            {
                if (Equals(_barcodeCommand, value))
                {
                    return;
                }

                _barcodeCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The three cached-data flags are reset when a download starts and set to true when it
        /// throws, meaning the list on screen was built from data already in the local Realm.
        /// </summary>
        private bool _showingBinContentsCachedData;
        public bool ShowingBinContentsCachedData
        {
            get => _showingBinContentsCachedData;
            set
            {
                if (_showingBinContentsCachedData == value)
                {
                    return;
                }

                _showingBinContentsCachedData = value;
                RaisePropertyChanged();
            }
        }

        private bool _showingItemBarcodesCachedData;
        public bool ShowingItemBarcodesCachedData
        {
            get => _showingItemBarcodesCachedData;
            set
            {
                if (_showingItemBarcodesCachedData == value)
                {
                    return;
                }

                _showingItemBarcodesCachedData = value;
                RaisePropertyChanged();
            }
        }

        private bool _showingDocumentsCachedData;
        public bool ShowingDocumentsCachedData
        {
            get => _showingDocumentsCachedData;
            set
            {
                if (_showingDocumentsCachedData == value)
                {
                    return;
                }

                _showingDocumentsCachedData = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _showConnectionErrorMessageCommand;
        public ICommand ShowConnectionErrorMessageCommand
        {
            get => _showConnectionErrorMessageCommand;
            set
            {
                if (Equals(_showConnectionErrorMessageCommand, value))
                {
                    return;
                }

                _showConnectionErrorMessageCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Set from the exception message by the bin contents and document refreshes; a failed
        /// barcode download sets only its cached flag and leaves this text unchanged.
        /// </summary>
        private string _connectionErrorMessage;
        public string ConnectionErrorMessage
        {
            get => _connectionErrorMessage;
            set
            {
                if (string.Equals(_connectionErrorMessage, value, StringComparison.Ordinal))
                {
                    return;
                }

                _connectionErrorMessage = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _documentTappedCommand;
        public ICommand DocumentTappedCommand
        {
            get => _documentTappedCommand;
            set
            {
                if (Equals(_documentTappedCommand, value))
                {
                    return;
                }

                _documentTappedCommand = value;
                RaisePropertyChanged();
            }
        }

        #region Label Sizes
        /// <summary>
        /// Label widths come from GetWidthForQuantityLabel applied to the largest quantity in the
        /// matching list, so every row's quantity column lines up.
        /// </summary>
        private double _docQuantityWidth;
        public double DocQuantityWidth
        {
            get => _docQuantityWidth;
            set
            {
                if (_docQuantityWidth == value)
                {
                    return;
                }

                _docQuantityWidth = value;
                RaisePropertyChanged();
            }
        }

        private double _binQuantityWidth;
        public double BinQuantityWidth
        {
            get => _binQuantityWidth;
            set
            {
                if (_binQuantityWidth == value)
                {
                    return;
                }

                _binQuantityWidth = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Document groups keyed by DocTypeTxt, one group per document type that has lines for the
        /// item.
        /// </summary>
        private List<GroupedItemInfoDoc> _groupedWarehouseDocs;
        public List<GroupedItemInfoDoc> GroupedWarehouseDocs
        {
            get => _groupedWarehouseDocs;
            set
            {
                if (Equals(GroupedWarehouseDocs, value))
                {
                    return;
                }

                _groupedWarehouseDocs = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// The refresh lambdas return a Task that the Command does not await, so executing a
        /// command returns as soon as the download starts.
        /// </summary>
        public ItemInfoViewModel()
        {
            BinContentsRefreshCommand = new Command(() => RefreshBinContentsFromServer(false));
            ItemBarcodesRefreshCommand = new Command(() => RefreshItemBarcodeFromServer(false));
            DocumentsRefreshCommand = new Command(() => RefreshDocumentsFromServer(false));
            BarcodeCommand = new Command<Barcode>((barcode) => OnBarcodeReceived(barcode));
            ShowConnectionErrorMessageCommand = new Command(ShowConnectionErrorMessage);
            DocumentTappedCommand = new Command<Models.ItemInfoWarehouseDoc>((header) => GoToHeaderDetails(header));
        }

        /// <summary>
        /// initData is cast directly to string, so anything other than a string or null throws
        /// here; the load task is discarded and runs on its own.
        /// </summary>
        public override void Init(object initData)
        {
            var itemNo = (string)initData;
            _ = ShowInfoForItem(itemNo);
        }

        /// <summary>
        /// The alert task is not awaited; the dialog shows whatever message the last failed bin
        /// contents or document download stored.
        /// </summary>
        private void ShowConnectionErrorMessage()
        {
            UserDialogs.Instance.AlertAsync(ConnectionErrorMessage, WarehouseStrings.Error, WarehouseStrings.Accept);
        }

        /// <summary>
        /// ItemNo is set first because the Realm queries and downloads below all read it. Find
        /// looks the item up by primary key and returns null when absent.
        /// </summary>
        public async Task ShowInfoForItem(string itemNo)
        {
            ItemNo = itemNo;

            Item = _realm.Find<Item>(itemNo);
            Description = Item?.Description ?? ItemNo;

            // Passing true shows one loading dialog for all three downloads together.
            await RefreshAllFromServer(true);
        }
        /// <summary>
        /// Rebuilds all three lists from the local Realm only, without contacting the server.
        /// </summary>
        public void RefreshList()
        {
            RefreshBinContentsList();
            RefreshItemBarcodeList();
            RefreshDocumentList();
        }

        /// <summary>
        /// A location with BinMandatory shows only rows at the active location that have a bin
        /// code; any other location shows only rows with an empty bin code, with no location filter
        /// applied.
        /// </summary>
        public void RefreshBinContentsList()
        {
            var query = _realm.All<BinContent>().Where(bc => bc.ItemNo == ItemNo);
            if (ActiveLocation.BinMandatory)
            {
                query = query.Where(bc => bc.LocationCode == AppSettings.ActiveLocationCode && bc.BinCode != "");
            }
            else
            {
                query = query.Where(bc => bc.BinCode == "");
            }
            // Sorting by Description before grouping orders the groups, because GroupBy keeps
            // groups in the order their first element appears.
            var binContents = query.OrderBy(bc => bc.Description).ToList();
            // Casting to decimal? makes Max return null for an empty list instead of throwing; for
            // quantities 5, 120 and 12 the width is based on 120.
            BinQuantityWidth = GetWidthForQuantityLabel(binContents.Max(bc => (decimal?)bc.Quantity), false);
            // Rows sharing item number and variant code form one group, with ItemGroupComparer
            // deciding key equality.
            GroupedBinContents = binContents
                .GroupBy(bc => new ItemGroup { ItemNo = bc.ItemNo, VariantCode = bc.VariantCode }, new ItemGroupComparer())
                .Select(grp => new GroupedItemInfoStock(grp.Key, grp))
                .ToList();
        }

        /// <summary>
        /// Combines the item's stored barcodes with an entry built from its GTIN, if it has one, so
        /// the GTIN appears in the list as well.
        /// </summary>
        public void RefreshItemBarcodeList()
        {
            var itemIdentifiers = _realm.All<Models.ItemBarcode>().Where(icr => icr.ItemNo == ItemNo).ToList();
            // A null or empty GTIN adds nothing; the built entry is not added to the Realm, only
            // to this in-memory list.
            if (Item?.GTIN != null)
            {
                if (Item?.GTIN != "")
                {
                    // GTIN serves as both Id and Code; base unit of measure and empty variant code
                    // place it in the no-variant group.
                    itemIdentifiers.Add(new Models.ItemBarcode
                    {
                        Id = Item.GTIN,
                        Code = Item.GTIN,
                        ItemNo = Item.No,
                        Modified = false,
                        UnitOfMeasureCode = Item.BaseUnitOfMeasure,
                        VariantCode = "",
                    });
                }
            }

            GroupedItemBarcode = itemIdentifiers
                .OrderBy(icr => icr.Code)
                .GroupBy(bc => new ItemGroup { ItemNo = bc.ItemNo, VariantCode = bc.VariantCode }, new ItemGroupComparer())
                .ToList();
        }

        /// <summary>
        /// The cached flag is cleared before the download so a success after an earlier failure
        /// hides the cached-data notice.
        /// </summary>
        private async Task RefreshBinContentsFromServer(bool showLoadingIndicator)
        {
            ShowingBinContentsCachedData = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }

            try
            {
                // The list is rebuilt only after the download finishes, so it reflects the newly
                // stored rows; an exception from either step lands in the catch.
                await _services.DownloadBinContents(ItemNo);
                RefreshBinContentsList();
            }
            catch (Exception e)
            {
                // The previous list stays bound; only the flag and error text change.
                ShowingBinContentsCachedData = true;
                ConnectionErrorMessage = e.Message;
            }
            // Runs after both the success and failure paths, so the indicator and loading dialog
            // are always released.
            BinContentsRefreshing = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Same flow as the bin contents refresh, except the exception is discarded rather than
        /// stored in ConnectionErrorMessage.
        /// </summary>
        private async Task RefreshItemBarcodeFromServer(bool showLoadingIndicator)
        {
            ShowingItemBarcodesCachedData = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }

            try
            {
                await _services.DownloadItemBarcodes(ItemNo);
                RefreshItemBarcodeList();
            }
            catch
            {
                ShowingItemBarcodesCachedData = true;
            }
            ItemBarcodesRefreshing = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// When BarcodeHelper.UpdateItemValues reports a match, barcode.ItemNo is used to reload
        /// every list for that item; otherwise an unknown-item error is shown and the current item
        /// stays on screen.
        /// </summary>
        public async Task OnBarcodeReceived(Barcode barcode)
        {
            if (await BarcodeHelper.UpdateItemValues(barcode, true))
            {
                // User scanned an item barcode
                await ShowInfoForItem(barcode.ItemNo);
            }
            else
            {
                AlertHelper.ShowError(WarehouseStrings.UnknownItem);
            }
        }

        /// <summary>
        /// Collects lines for the item from each document type enabled at the active location;
        /// types that are turned off add nothing.
        /// </summary>
        public void RefreshDocumentList()
        {
            var documents = new List<Models.ItemInfoWarehouseDoc>();

            if (ActiveLocation.ReceiptsEnabled)
            {
                // Most document types keep only lines with no ParentLineId, so child lines are
                // left out of the sums.
                var receiptLinesQuery = _realm.All<Models.DocumentLines.ReceiptLine>()
                    .Where(rl => rl.ParentLineId == null);
                documents.AddRange(GetLinesWithItem(receiptLinesQuery, WarehouseDocType.Receipt));
            }

            if (ActiveLocation.ShipmentsEnabled)
            {
                var shipmentLinesQuery = _realm.All<Models.DocumentLines.ShipmentLine>();
                documents.AddRange(GetLinesWithItem(shipmentLinesQuery, WarehouseDocType.Shipment));
            }

            if (ActiveLocation.PickingEnabled)
            {
                // Picks count only Take lines and put-aways only Place lines, so lines of the
                // other action type are not added to the outstanding quantity.
                var pickLinesQuery = _realm.All<PickLine>()
                    .Where(ln => ln.ParentLineId == null && ln.ActionType == OptionLabels.Take);
                documents.AddRange(GetLinesWithItem(pickLinesQuery, WarehouseDocType.Pick));
            }

            if (ActiveLocation.PutawayEnabled)
            {
                var putawayLinesQuery = _realm.All<Models.DocumentLines.PutAwayLine>()
                    .Where(ln => ln.ParentLineId == null && ln.ActionType == OptionLabels.Place);
                documents.AddRange(GetLinesWithItem(putawayLinesQuery, WarehouseDocType.PutAway));
            }

            if (ActiveLocation.MovActivitiesEnabled)
            {
                // Movements count only Take lines and have no parent filter; shipments and inbound
                // transfers use no extra filter at all.
                var movementLinesQuery = _realm.All<MovementLine>()
                    .Where(ln => ln.ActionType == OptionLabels.Take);
                documents.AddRange(GetLinesWithItem(movementLinesQuery, WarehouseDocType.Movement));
            }

            if (ActiveLocation.SalesOrdersEnabled)
            {
                var salesOrderLinesQuery = _realm.All<Models.DocumentLines.SalesOrderLine>()
                    .Where(ln => ln.ParentLineId == null);
                documents.AddRange(GetLinesWithItem(salesOrderLinesQuery, WarehouseDocType.SalesOrder));
            }

            if (ActiveLocation.SalesReturnsEnabled)
            {
                var salesReturnLinesQuery = _realm.All<Models.DocumentLines.SalesReturnLine>()
                    .Where(ln => ln.ParentLineId == null);
                documents.AddRange(GetLinesWithItem(salesReturnLinesQuery, WarehouseDocType.SalesReturn));
            }

            if (ActiveLocation.PurchaseOrdersEnabled)
            {
                var purchaseOrderLinesQuery = _realm.All<Models.DocumentLines.PurchaseOrderLine>()
                    .Where(ln => ln.ParentLineId == null);
                documents.AddRange(GetLinesWithItem(purchaseOrderLinesQuery, WarehouseDocType.PurchaseOrder));
            }

            if (ActiveLocation.PurchaseReturnsEnabled)
            {
                var purchaseReturnLinesQuery = _realm.All<Models.DocumentLines.PurchaseReturnLine>()
                    .Where(ln => ln.ParentLineId == null);
                documents.AddRange(GetLinesWithItem(purchaseReturnLinesQuery, WarehouseDocType.PurchaseReturn));
            }

            if (ActiveLocation.InboundTransfersEnabled)
            {
                var transferInboundLinesQuery = _realm.All<Models.DocumentLines.InboundTransferLine>();
                documents.AddRange(GetLinesWithItem(transferInboundLinesQuery, WarehouseDocType.InboundTransfer));
            }

            if (ActiveLocation.OutboundTransfersEnabled)
            {
                var transferOutboundLinesQuery = _realm.All<Models.DocumentLines.OutboundTransferLine>()
                    .Where(ln => ln.ParentLineId == null);
                documents.AddRange(GetLinesWithItem(transferOutboundLinesQuery, WarehouseDocType.OutboundTransfer));
            }

            // With no documents, Max over decimal? yields null rather than throwing.
            DocQuantityWidth = GetWidthForQuantityLabel(documents.Max(dc => (decimal?)dc.Quantity), false);
            // GroupBy keeps first-appearance order, so groups follow the order the types are added
            // above, receipts first when enabled.
            GroupedWarehouseDocs = documents.GroupBy(dc => dc.DocTypeTxt).Select(grp => new GroupedItemInfoDoc(grp.Key, grp)).ToList();
        }

        /// <summary>
        /// Filters by item and active location in the Realm query, then groups and sums in memory
        /// after ToList. A document whose two lines have 3 and 4 outstanding becomes one entry with
        /// quantity 7.
        /// </summary>
        public List<ItemInfoWarehouseDoc> GetLinesWithItem<T>(IQueryable<T> baseQuery, WarehouseDocType docType)
            where T : RealmObject, IDocumentLine
        {
            return baseQuery.Where(ln => ln.ItemNo == ItemNo && ln.LocationCode == AppSettings.ActiveLocationCode)
                .ToList()
                .GroupBy(ln => ln.No)
                .Select(grp => new ItemInfoWarehouseDoc
                {
                    DocNumber = grp.Key,
                    DocType = docType,
                    Quantity = grp.Sum(ln => ln.QtyOutstanding),
                })
                .ToList();
        }

        /// <summary>
        /// Same flow as the bin contents refresh; the download is scoped to ActiveLocation as well
        /// as the item number.
        /// </summary>
        public async Task RefreshDocumentsFromServer(bool showLoadingIndicator)
        {
            ShowingDocumentsCachedData = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }

            try
            {
                await _services.DownloadLinesForItem(ActiveLocation, ItemNo);
                RefreshDocumentList();
            }
            catch (Exception e)
            {
                ShowingDocumentsCachedData = true;
                ConnectionErrorMessage = e.Message;
            }
            DocumentListRefreshing = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #region Event handlers
        /// <summary>
        /// Opens the detail view for the tapped document's type and number through the base class.
        /// </summary>
        private async Task GoToHeaderDetails(ItemInfoWarehouseDoc header)
        {
            await ShowDetailsFor(header.DocType, header.DocNumber);
        }
        #endregion

        #region Command implementations
        /// <summary>
        /// The three downloads each receive false, so this single dialog stays up until all of them
        /// finish, instead of each showing and hiding its own.
        /// </summary>
        private async Task RefreshAllFromServer(bool showLoadingIndicator)
        {
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }

            // All three start before any is awaited and so run concurrently; each catches its own
            // exceptions, so one failed download does not stop the others from updating their
            // lists.
            await Task.WhenAll(new List<Task>
            {
                RefreshBinContentsFromServer(false),
                RefreshItemBarcodeFromServer(false),
                RefreshDocumentsFromServer(false),
            });

            if (showLoadingIndicator)
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion
    }
}
