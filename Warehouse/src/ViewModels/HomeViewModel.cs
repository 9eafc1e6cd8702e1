/*
 * Builds the home screen's tiles for the active location and keeps their counts current. Each
 * location flag that is set adds one BoxInfo, which carries a local count function, usually a
 * server download function, and a navigation command. Counts are refreshed on construction, on
 * later appearances, after a location change and on manual refresh, and the document tiles and the
 * other tiles are refreshed side by side. The assigned-tasks tile is held in a field so that it
 * can be recounted after the document tiles finish. A scanned barcode is matched against document
 * numbers, and the first matching header is opened.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Resources;
using Warehouse.Services;
using Warehouse.ViewModels.AdHocMovements;
using Warehouse.ViewModels.Info;
using Warehouse.ViewModels.Inventory;
using Warehouse.ViewModels.InboundTransfer;
using Warehouse.ViewModels.Movement;
using Warehouse.ViewModels.OutboundTransfer;
using Warehouse.ViewModels.PurchaseOrder;
using Warehouse.ViewModels.PurchaseReturn;
using Warehouse.ViewModels.Receipt;
using Warehouse.ViewModels.SalesOrder;
using Warehouse.ViewModels.SalesReturn;
using Warehouse.ViewModels.Shipment;
using Warehouse.ViewModels.Sync;
using Warehouse.ViewModels.Tasks;

namespace Warehouse.ViewModels
{
    public class HomeViewModel : WarehouseBaseViewModel
    {
        /// <summary>
        /// The constructor already starts a count refresh, so the first appearance skips its own
        /// refresh and only later appearances run one.
        /// </summary>
        private bool _firstViewIsAppearing = true;

        /// <summary>
        /// UpdateBoxes must run before UpdateNumbers, because the update walks Boxes.
        /// ActiveLocation must already be set here, since UpdateBoxes reads its flags.
        /// </summary>
        public HomeViewModel()
        {
            UpdateBoxes();
            // The returned task is not awaited, so the constructor returns before the counts are
            // filled in.
            UpdateNumbers(false);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            // Later appearances, such as coming back from a document list, recount without
            // forcing.
            if (!_firstViewIsAppearing)
                UpdateNumbers(false);
            _firstViewIsAppearing = false;
            base.ViewIsAppearing(sender, e);
        }

        public ICommand ShowLocationsCommand =>
            new AsyncCommand(ShowLocationPicker);

        private async Task ShowLocationPicker()
        {
            // ToList brings the locations sorted by code into memory before the codes are
            // projected, and that sorted order is the order shown in the sheet.
            string[] locations = _realm.All<Warehouse.Models.Location>().OrderBy(loc => loc.Code).ToList()
                .Select(loc => loc.Code).ToArray();

            var response = await CoreMethods.DisplayActionSheet(
                WarehouseStrings.Locations,
                WarehouseStrings.Cancel,
                null,
                locations);

            // With no choice or with Cancel, the current location, tiles and counts stay as they
            // are.
            if (response == null || response == WarehouseStrings.Cancel)
            {
                    return;
            }
            else if (ActiveLocation == null || ActiveLocation.Code != response)
            {
                // Picking the code that is already active does nothing. Otherwise the location is
                // looked up by its code as the Realm primary key. The tiles are rebuilt first,
                // because the new location may enable different features, and then the counts are
                // forced.
                ActiveLocation = this._realm.Find<Warehouse.Models.Location>(response);
                UpdateBoxes();
                await UpdateNumbers(true);
            }
        }

        public ICommand GoToSyncPanelCommand => new AsyncCommand(GoToPage<SyncViewModel>);

        public ICommand GoToSettingsCommand => new AsyncCommand(GoToSettings);

        /// <summary>
        /// A new Command is built on each read, with a can-execute check on IsRefreshing. Raising a
        /// change for this property lets the binding pick up a command that matches the current
        /// state.
        /// </summary>
        public ICommand ManualRefreshCommand =>
            new Command(ManualRefresh, () => !IsRefreshing);

        private bool _isRefreshing;

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value)
                    return;
                _isRefreshing = value;
                // The command change is raised together with IsRefreshing, so the refresh control
                // is disabled while an update runs and enabled again afterwards.
                RaisePropertyChanged(nameof(ManualRefreshCommand));
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        public async void ManualRefresh()
        {
            IsRefreshing = true;
            // Awaited, so IsRefreshing goes back to false only when the update task completes.
            try
            {
                await UpdateNumbers(true);
            }
            finally
            {
                // This runs in finally, so the flag is cleared even when the update throws, and
                // the command becomes usable again.
                IsRefreshing = false;
            }
        }

        private List<BoxInfo> _boxes;

        public List<BoxInfo> Boxes
        {
            get => _boxes;
            private set
            {
                // List does not override Equals, so this is a reference check: each newly built
                // list raises a change, and only setting the same instance again is skipped.
                if (object.Equals(Boxes, value))
                    return;
                _boxes = value;
                RaisePropertyChanged(nameof(Boxes));
            }
        }

        /// <summary>
        /// The order of the checks below is the order of the tiles on screen. Tiles marked
        /// Documents are refreshed by UpdateDocumentNumbers, and the rest by UpdateOtherNumbers.
        /// </summary>
        private void UpdateBoxes()
        {
            var loc = ActiveLocation;

            var boxes = new List<BoxInfo>();

            if (loc.AssignedTasksEnabled)
            {
                // The tasks tile is kept in a field so that UpdateDocumentNumbers can recount it
                // around the document tiles. It is set to null when the feature is off, so a tile
                // from the previous location is never updated.
                _assignedTasksBoxInfo = new BoxInfo()
                {
                    Name = WarehouseStrings.Tasks,
                    Icon = "\uF4D0",
                    UpdateNumberFn = this.UpdateAssignedTasks,
                    Command = new AsyncCommand(GoToPage<TasksViewModel>)
                };
                boxes.Add(_assignedTasksBoxInfo);
            }
            else
                _assignedTasksBoxInfo = null;

            if (loc.SalesOrdersEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.SalesOrders,
                        Icon = "\uF4A0",
                        UpdateFromServerFn = DownloadHeaders<SalesOrderHeader>,
                        UpdateNumberFn = GetDocumentCount<SalesOrderHeader>,
                        Command = new AsyncCommand(GoToPage<SalesOrderListViewModel>),
                        Documents = true
                    });
            }

            if (loc.SalesReturnsEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.SalesReturns,
                        Icon = "\uF7A9",
                        UpdateFromServerFn = DownloadHeaders<SalesReturnHeader>,
                        UpdateNumberFn = GetDocumentCount<SalesReturnHeader>,
                        Command = new AsyncCommand(GoToPage<SalesReturnListViewModel>),
                        Documents = true
                    });
            }

            if (loc.PurchaseOrdersEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.PurchaseOrders,
                        Icon = "\uF4DE",
                        UpdateFromServerFn = DownloadHeaders<PurchaseOrderHeader>,
                        UpdateNumberFn = GetDocumentCount<PurchaseOrderHeader>,
                        Command = new AsyncCommand(GoToPage<PurchaseOrderListViewModel>),
                        Documents = true
                    });
            }

            if (loc.PurchaseReturnsEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.PurchaseReturns,
                        Icon = "\uF47B",
                        UpdateFromServerFn = DownloadHeaders<PurchaseReturnHeader>,
                        UpdateNumberFn = GetDocumentCount<PurchaseReturnHeader>,
                        Command = new AsyncCommand(GoToPage<PurchaseReturnListViewModel>),
                        Documents = true
                    });
            }

            if (loc.OutboundTransfersEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.OutboundTransfers,
                        Icon = "\uF4DC",
                        UpdateFromServerFn = DownloadHeaders<OutboundTransferHeader>,
                        UpdateNumberFn = GetDocumentCount<OutboundTransferHeader>,
                        Command = new AsyncCommand(GoToPage<OutboundTransferListViewModel>),
                        Documents = true
                    });
            }

            if (loc.InboundTransfersEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.InboundTransfers,
                        Icon = "\uF495",
                        UpdateFromServerFn = DownloadHeaders<InboundTransferHeader>,
                        UpdateNumberFn = GetDocumentCount<InboundTransferHeader>,
                        Command = new AsyncCommand(GoToPage<InboundTransferListViewModel>),
                        Documents = true
                    });
            }

            if (loc.ReceiptsEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.Receipts,
                        Icon = "\uF494",
                        Command = new AsyncCommand(GoToPage<ReceiptListViewModel>),
                        UpdateFromServerFn = DownloadHeaders<ReceiptHeader>,
                        UpdateNumberFn = GetDocumentCount<ReceiptHeader>,
                        Documents = true
                    });
            }

            if (loc.PutawayEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.PutAways,
                        Icon = "\uF483",
                        Command = new AsyncCommand(GoToPage<Warehouse.ViewModels.PutAway.PutAwayListViewModel>),
                        UpdateFromServerFn = DownloadHeaders<Warehouse.Models.DocumentHeaders.PutAwayHeader>,
                        UpdateNumberFn = GetDocumentCount<Warehouse.Models.DocumentHeaders.PutAwayHeader>,
                        Documents = true
                    });
            }

            if (loc.PickingEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.Picks,
                        Icon = "\uF475",
                        Command = new AsyncCommand(GoToPage<Warehouse.ViewModels.Pick.PickListViewModel>),
                        UpdateFromServerFn = DownloadHeaders<Warehouse.Models.DocumentHeaders.PickHeader>,
                        UpdateNumberFn = GetDocumentCount<Warehouse.Models.DocumentHeaders.PickHeader>,
                        Documents = true
                    });
            }

            if (loc.ShipmentsEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.Shipments,
                        Command = new AsyncCommand(GoToPage<ShipmentListViewModel>),
                        Icon = "\uF0D1",
                        UpdateFromServerFn = DownloadHeaders<ShipmentHeader>,
                        UpdateNumberFn = GetDocumentCount<ShipmentHeader>,
                        Documents = true
                    });
            }

            if (loc.MovActivitiesEnabled)
            {
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.MovementActivities,
                        Icon = "\uF362",
                        Command = new AsyncCommand(GoToPage<MovementListViewModel>),
                        UpdateFromServerFn = DownloadHeaders<MovementHeader>,
                        UpdateNumberFn = GetDocumentCount<MovementHeader>,
                        Documents = true
                    });
            }

            if (loc.AdHocMovementsEnabled)
            {
                // The lambda adapts the parameterless ad-hoc download to the force-taking
                // signature and ignores the flag.
                var adHocMovements = new BoxInfo()
                {
                    Name = WarehouseStrings.AdHocMovements,
                    Icon = "\uF074",
                    Command = new AsyncCommand(GoToPage<AdHocMovementsViewModel>),
                    UpdateNumberFn = GetAdHocMovementCount,
                    UpdateFromServerFn = async (bool force) =>
                    {
                        await _services.DownloadAdHocMovements();
                    }
                };
                boxes.Add(adHocMovements);
            }

            if (loc.InventoryEnabled)
            {
                // Inventory counts lines for the location, not document headers, so this tile is
                // not marked Documents.
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.Inventory,
                        Icon = "\uF480",
                        UpdateNumberFn = GetInventoryCount,
                        UpdateFromServerFn = DownloadInventory,
                        Command = new AsyncCommand(GoToPage<InventoryViewModel>)
                    });
            }

            if (loc.InfoEnabled)
            {
                // Info has no count function and no download function, so it only navigates.
                boxes.Add(
                    new BoxInfo()
                    {
                        Name = WarehouseStrings.HomeInfo,
                        Icon = "\uF489",
                        UpdateNumberFn = null,
                        Command = new AsyncCommand(GoToPage<GlobalInfoViewModel>)
                    });
            }


            // The list is assigned once, complete, so the view gets one change notification for
            // the whole set of tiles.
            Boxes = boxes;
        }

        private async Task UpdateNumbers(bool force)
        {
            // The two groups run at the same time, and the returned task completes only when both
            // have finished.
            await Task.WhenAll(UpdateDocumentNumbers(force), UpdateOtherNumbers(force));
        }

        private async Task UpdateDocumentNumbers(bool force)
        {
            // The tasks tile is counted first from local data. It is then flagged Updating while
            // the document tiles refresh.
            if(_assignedTasksBoxInfo != null)
            {
                await _assignedTasksBoxInfo.UpdateNumber(force);
                _assignedTasksBoxInfo.Updating = true;
            }

            var updateTasks = new List<Task>();
            // All document tiles start together and are awaited as a group, so one slow tile does
            // not hold back the others from starting.
            foreach (var box in Boxes.Where(bx => bx.Documents))
            {
                updateTasks.Add(box.UpdateNumber(force));
            }

            await Task.WhenAll(updateTasks);

            // UpdateAssignedTasks counts headers of the same document types that the tiles above
            // may have just refreshed. Clearing Updating and counting again after they finish lets
            // the total reflect that refreshed data.
            if (_assignedTasksBoxInfo != null)
            {
                _assignedTasksBoxInfo.Updating = false;
                await _assignedTasksBoxInfo.UpdateNumber(force);
            }
        }

        private async Task UpdateOtherNumbers(bool force)
        {
            var updateNumbersTasks = new List<Task>();
            // This covers every tile without the Documents flag. A tile whose UpdateNumberFn is
            // null is still passed to BoxInfo.UpdateNumber.
            foreach (var box in Boxes.Where(bx => !bx.Documents))
            {
                updateNumbersTasks.Add(box.UpdateNumber(force));
            }
            await Task.WhenAll(updateNumbersTasks);
        }


        private BoxInfo _assignedTasksBoxInfo;

        private int GetAdHocMovementCount()
        {
            // This counts every ad-hoc movement stored for the active location's code.
            return _realm.All<AdHocMovement>().Where(sh => sh.LocationCode == ActiveLocation.Code).Count();
        }
        private int GetInventoryCount()
        {
            return _realm.All<InventoryLine>().Where(sh => sh.LocationCode == ActiveLocation.Code).Count();
        }
        /// <summary>
        /// The same query serves each header type that has a document tile. Only the location code
        /// filters the result.
        /// </summary>
        private int GetDocumentCount<T>() where T : RealmObject, IDocumentHeader, new()
        {
            return _realm.All<T>().
                Where(header => header.LocationCode == ActiveLocation.Code)
                .Count();
        }

        /// <summary>
        /// Sums the headers assigned to the current user across eleven header types, and a type
        /// counts only when its feature is enabled. Example: with only receipts and picking
        /// enabled, and 3 and 2 assigned headers, the total is 5.
        /// </summary>
        private int UpdateAssignedTasks()
        {
            int Total = 0;
            Total += GetAssignedTasks<ReceiptHeader>(ActiveLocation.ReceiptsEnabled);
            Total += GetAssignedTasks<PutAwayHeader>(ActiveLocation.PutawayEnabled);
            Total += GetAssignedTasks<PickHeader>(ActiveLocation.PickingEnabled);
            Total += GetAssignedTasks<MovementHeader>(ActiveLocation.MovActivitiesEnabled);
            Total += GetAssignedTasks<ShipmentHeader>(ActiveLocation.ShipmentsEnabled);
            Total += GetAssignedTasks<SalesOrderHeader>(ActiveLocation.SalesOrdersEnabled);
            Total += GetAssignedTasks<SalesReturnHeader>(ActiveLocation.SalesReturnsEnabled);
            Total += GetAssignedTasks<PurchaseOrderHeader>(ActiveLocation.PurchaseOrdersEnabled);
            Total += GetAssignedTasks<PurchaseReturnHeader>(ActiveLocation.PurchaseReturnsEnabled);
            Total += GetAssignedTasks<InboundTransferHeader>(ActiveLocation.InboundTransfersEnabled);
            Total += GetAssignedTasks<OutboundTransferHeader>(ActiveLocation.OutboundTransfersEnabled);

            return Total;
        }

        private int GetAssignedTasks<T> (bool condition) where T: RealmObject, IDocumentHeader
        {
            // A disabled feature returns 0 without running a query. Otherwise headers match on the
            // connection's user id and on AppSettings.ActiveLocationCode.
            if (condition)
                return _realm.All<T>()
                         .Where(dc => dc.AssignedUserId == AppSettings.ConnectionSettings.UserId
                        && dc.LocationCode == AppSettings.ActiveLocationCode).Count();

            return 0;
        }

        private async Task DownloadInventory(bool force)
        {
            // RemoveLinesPendingDeletion runs only after the awaited download has finished.
            await _services.DownloadAssignedInventory(false);
            InventoryViewModel.RemoveLinesPendingDeletion();
        }

        /// <summary>
        /// Set while a scan is being handled, so that scans arriving during that time are dropped
        /// and not queued.
        /// </summary>
        private bool _barcodeBeingProcessed;

        private async Task DownloadHeaders<T>(bool force) where T : RealmObject, IDocumentHeader
        {
            // Each header type has its own sync helper, and the force flag is passed through
            // unchanged.
            await _services.GetSyncHelperFor<T>().Sync(force);
        }
        public bool BarcodeBeingProcessed
        {
            get => _barcodeBeingProcessed;
            set
            {
                if (_barcodeBeingProcessed == value)
                    return;
                _barcodeBeingProcessed = value;
                RaisePropertyChanged(nameof(BarcodeBeingProcessed));
            }
        }

        public ICommand BarcodeCommand =>
            new AsyncCommand<Barcode>(OnBarcodeRead);

        private async Task OnBarcodeRead(Barcode barcode)
        {
            // Only the check and the set are under the lock, because an await cannot appear inside
            // a lock block. Two scans that arrive together cannot both pass the check.
            lock(this)
            {
                if (BarcodeBeingProcessed)
                    return;
                BarcodeBeingProcessed = true;
            }
            try
            {
                var loc = ActiveLocation;
                // The empty statements leave the work to the conditions. The && skips the search
                // for a disabled feature, and the first match stops the chain. Seven header types
                // are tried in this order, so when a number matches more than one type, the
                // earlier type wins. With no match, an error is shown.
                if (loc.ReceiptsEnabled && await FindAndShowDocument<ReceiptHeader>(barcode)) ;
                else if (loc.ShipmentsEnabled && await FindAndShowDocument<ShipmentHeader>(barcode)) ;
                else if (loc.PutawayEnabled && await FindAndShowDocument<PutAwayHeader>(barcode)) ;
                else if (loc.PickingEnabled && await FindAndShowDocument<PickHeader>(barcode)) ;
                else if (loc.MovActivitiesEnabled && await FindAndShowDocument<MovementHeader>(barcode)) ;
                else if (loc.SalesOrdersEnabled && await FindAndShowDocument<SalesOrderHeader>(barcode)) ;
                else if (loc.SalesReturnsEnabled && await FindAndShowDocument<SalesReturnHeader>(barcode)) ;
                else
                    AlertHelper.ShowError(WarehouseStrings.ActionNotFound);
            } finally
            {
                // This runs in finally, so a lookup or navigation that throws does not leave
                // scanning blocked for good.
                BarcodeBeingProcessed = false;
            }
        }

        private async Task<bool> FindAndShowDocument<T>(Barcode barcode) where T: RealmObject, IDocumentHeader
        {
            // The barcode value is the document number, and a header found under another location
            // counts as no match, so the search falls through to the next type.
            var rslt = _realm.All<T>().Where(hdr => hdr.LocationCode == AppSettings.ActiveLocationCode && hdr.No == barcode.Value).FirstOrDefault();
            // FirstOrDefault gives null when nothing matches, so false is returned. On a match,
            // true is returned after ShowDetailsFor has been awaited with the header's own DocType
            // and No.
            if (rslt != null)
            {
                await ShowDetailsFor(rslt.DocType, rslt.No);
                return true;
            }
            return false;
        }
    }
}
