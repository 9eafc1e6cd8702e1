/*
 * Downloads item barcodes from two OData services into local ItemBarcode records and keeps track
 * of when that last ran. Sync holds downloadLock for the whole run. Cross references come first,
 * from a service chosen by the BCItemReferences setting, and identifiers come second. A call that
 * arrives while a run is in progress only waits for the lock to free, then returns. Errors are not
 * rethrown: ErrorMessage holds the innermost exception's message, and UpdateLocalCount reports the
 * Realm row count and the start time of the latest run.
 */
namespace Warehouse.Services.Nav.OData
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Models;
    using Realms;
    using Resources;
    using Services.Sync;
    using Warehouse.Models;

    public class BarcodeSyncHelper : SyncHelper
    {
        public NavSyncHelper<ItemBarcode, Models.WHSItemBarcode> CrossReferencesSync
        {
            get => _crossReferencesSync;
            set
            {
                // The Equals check skips the change notification when the same helper is assigned
                // again.
                if (Equals(CrossReferencesSync, value))
                {
                    return;
                }
                _crossReferencesSync = value;
                InvokePropertyChanged(nameof(CrossReferencesSync));
            }
        }
        public NavSyncHelper<ItemBarcode, Models.WHSItemBarcode> IdentifiersSync
        {
            get => _identifiersSync;
            set
            {
                if (Equals(IdentifiersSync, value))
                {
                    return;
                }
                _identifiersSync = value;
                InvokePropertyChanged(nameof(IdentifiersSync));
            }
        }

        private NavSyncHelper<ItemBarcode, Models.WHSItemBarcode> _crossReferencesSync;
        private NavSyncHelper<ItemBarcode, Models.WHSItemBarcode> _identifiersSync;

        public BarcodeSyncHelper()
        {
            CrossReferencesSync = new NavSyncHelper<ItemBarcode, Models.WHSItemBarcode>();
            IdentifiersSync = new NavSyncHelper<ItemBarcode, Models.WHSItemBarcode>();
        }

        /// <summary>
        /// UTC start time of the latest Sync run. It is MinValue until the first run, so
        /// RequiresSync is true at startup.
        /// </summary>
        private DateTime _lastGlobalSync = DateTime.MinValue;

        public override bool RequiresSync()
        {
            // If SecondsToRequireSync were 300, a run started 301 seconds ago would make this
            // true.
            return (DateTime.UtcNow - _lastGlobalSync).TotalSeconds > SecondsToRequireSync;
        }

        /// <summary>
        /// Holds a single permit, so only one download run holds it at a time, and anyone waiting
        /// on it wakes when that run releases it.
        /// </summary>
        protected readonly SemaphoreSlim downloadLock = new SemaphoreSlim(1, 1);

        public static string ItemReferencesServiceName
        {
            get => AppSettings.BCItemReferences ? "WHSItemReferences" : "WHSItemCrossReferences";
        }

        public override async Task Sync()
        {
            await Sync(false);
        }

        public override async Task Sync(bool force)
        {
            // Another run is already going. Waiting for the lock and releasing it at once makes
            // this caller return only after that run ends, without downloading a second time.
            if (IsSyncing)
            {
                await downloadLock.WaitAsync();
                downloadLock.Release();
                return;
            }

            IsSyncing = true;
            ErrorMessage = null;

            try
            {
                await downloadLock.WaitAsync();

                // This is stamped before the downloads, so a run that fails still counts as the
                // latest one for RequiresSync and UpdateLocalCount.
                _lastGlobalSync = DateTime.UtcNow;
                var service = new NavODataService<Models.WHSItemBarcode>() { ServiceName = ItemReferencesServiceName };
                await CrossReferencesSync.Download(null, true, true, service);

                var identifiersService = new NavODataService<Models.WHSItemBarcode>() { ServiceName = "WHSItemIdentifiers"};
                await IdentifiersSync.Download(null, true, false, identifiersService);
            }
            catch (Exception ex)
            {
                ErrorMessage = GetExceptionMessage(ex);
            }
            finally
            {
                downloadLock.Release();
            }

            // This is cleared after the finally block. The catch swallows errors, so this line is
            // reached on failure too.
            IsSyncing = false;
        }

        public override void UpdateLocalCount()
        {
            var realm = Realm.GetInstance(App.RealmConfig);
            LocalCount = realm.All<ItemBarcode>().Count();
            LastSuccessfulSync = _lastGlobalSync;
        }


        protected string GetExceptionMessage(Exception ex)
        {
            // Walks down to the innermost exception. A null ex gives the fixed fallback text.
            while (ex != null && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            if (ex != null)
            {
                return ex.Message;
            }

            return "Error desconocido";
        }
    }
}
