/*
 * Downloads records from an OData service page by page and stores them in a local Realm database,
 * with one helper for each pair of local model RM and service model NV. Sync is the throttled
 * entry point. It skips the download when the last full run is recent; otherwise it downloads with
 * the default filters and then deletes local records that run did not return. Every download
 * passes through a one-slot semaphore, so downloads on the same helper never overlap. Each run
 * stamps the records it saves with a sync id, and the deletion step compares records against that
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Realms;

using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using Warehouse.Services.Nav.OData;
using Warehouse.Services.Sync;

namespace Warehouse.Services.Nav
{
    /// <summary>
    /// Exposes a filtered download through a non-generic type; the returned string is the sync id
    /// of that run.
    /// </summary>
    public abstract class NavSyncHelper : SyncHelper
    {
        public abstract Task<string> Download(List<ODataFilter> filters);
    }

    public class NavSyncHelper<RM, NV> : NavSyncHelper
        where RM : RealmObject, ISyncLocalModel, new()
        where NV : class, ISyncNavModel
    {
        private Func<List<ODataFilter>> _getDefaultFilters;

        /// <summary>
        /// Supplies the filters Sync uses; when it is unset, Sync downloads with null filters.
        /// </summary>
        public Func<List<ODataFilter>> GetDefaultFilters
        {
            get => _getDefaultFilters;
            set
            {
                // Assigning the same delegate again raises no change notification.
                if (Equals(GetDefaultFilters, value))
                {
                    return;
                }

                _getDefaultFilters = value;
                InvokePropertyChanged(nameof(GetDefaultFilters));
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue, so RequiresSync stays true until the first Sync completes.
        /// </summary>
        private DateTime _lastGlobalSync = DateTime.MinValue;

        /// <summary>
        /// Example: with SecondsToRequireSync at 300, a Sync called 299 seconds after the last
        /// completed one returns without downloading unless forced.
        /// </summary>
        public override bool RequiresSync() => (DateTime.UtcNow - _lastGlobalSync).TotalSeconds > SecondsToRequireSync;

        /// <summary>
        /// Held for the whole of every download; with one slot, a second caller waits until the
        /// first run finishes.
        /// </summary>
        protected readonly SemaphoreSlim downloadLock = new SemaphoreSlim(1, 1);

        public override async Task Sync() => await Sync(false);

        public override async Task Sync(bool force)
        {
            if (IsSyncing)
            {
                // While a download runs, taking the lock and releasing it at once makes this call
                // finish when that run does, without starting a second download.
                await downloadLock.WaitAsync();
                downloadLock.Release();

                return;
            }

            if (!RequiresSync() && !force)
            {
                return;
            }

            // deleteOld removes every local record this full download did not return.
            await Download(GetDefaultFilters?.Invoke(), deleteOld: true);

            // Reached only when the download succeeds; an exception leaves the timestamp
            // unchanged, so the next Sync tries again.
            _lastGlobalSync = DateTime.UtcNow;
            UpdateLocalCount();
        }

        public override async Task<string> Download(List<ODataFilter> filters)
            => await Download(filters, overwrite: false);

        /// <summary>
        /// Stamps the saved records with the caller's sync id instead of a new one.
        /// </summary>
        public async Task Download(List<ODataFilter> filters, string syncId)
            => await Download(filters, overwrite: false, syncId: syncId);

        /// <summary>
        /// overwrite replaces stored records with the downloaded data, including locally modified
        /// ones; svc lets a caller supply its own service instance.
        /// </summary>
        public async Task<string> Download(List<ODataFilter> filters, bool overwrite = false, bool deleteOld = false, NavODataService<NV> svc = null, string syncId = null)
        {
            try
            {
                await downloadLock.WaitAsync();

                return await DoDownload(filters, overwrite, deleteOld, svc, syncId);
            }
            finally
            {
                downloadLock.Release();
            }
        }

        protected async Task<string> DoDownload(List<ODataFilter> filters, bool overwrite, bool deleteOld, NavODataService<NV> svc, string syncId)
        {
            // A new id is made for each run unless one is given; DeleteAllNotInSyncId relies on
            // every record saved in this run carrying it.
            syncId ??= Guid.NewGuid().ToString();
            svc ??= new NavODataService<NV>();
            IsSyncing = true;

            int page = 1;

            ErrorMessage = null;

            try
            {
                var list = await svc.GetPage(page, filters, PageCount);

                // Saving the current page overlaps with fetching the next one; the final page,
                // which has no next page, is saved after the loop, so a single-page result is
                // saved there once.
                while (list.HasNextPage)
                {
                    var saveTask = SaveRecordsToRealm(list.PageData, syncId, overwrite);
                    var downloadTask = svc.GetNextPage(list);

                    await saveTask;
                    list = await downloadTask;
                }

                await SaveRecordsToRealm(list.PageData, syncId, overwrite);

                if (deleteOld)
                {
                    await DeleteAllNotInSyncId(syncId);
                }

                IsSyncing = false;

                return syncId;
            }
            catch (Exception ex)
            {
                IsSyncing = false;

                // Connection failures keep their own message; any other error reports the
                // innermost exception's message and is wrapped.
                if (ex is WarehouseConnectionException)
                {
                    ErrorMessage = ex.Message;
                    throw ex;
                }

                ErrorMessage = GetExceptionMessage(ex);
                throw new Exception(this.ErrorMessage, ex);
            }
        }

        protected async Task SaveRecordsToRealm(List<NV> data, string syncId, bool overwrite)
        {
            await Realm.GetInstance(App.RealmConfig).WriteAsync(tempRealm =>
            {
                foreach (var record in data)
                {
                    // With overwrite set, the lookup is skipped, so each record is rebuilt from
                    // the download and replaces the stored one with the same key.
                    var rm = !overwrite ? tempRealm.Find<RM>(record.GetSingleNavId()) : null;

                    if (rm == null)
                    {
                        rm = new RM();
                        rm.UpdateFromNavObject(record);
                        rm.Id = record.GetSingleNavId();

                        rm.SyncId = syncId;
                        tempRealm.Add(rm, update: true);

                        continue;
                    }

                    // Records with local changes keep their data but still get the new sync id, so
                    // a deleteOld run does not remove them.
                    if (!rm.Modified)
                    {
                        rm.UpdateFromNavObject(record);
                    }

                    rm.SyncId = syncId;
                    tempRealm.Add(rm, update: true);
                }
            });
        }

        protected string GetExceptionMessage(Exception ex)
        {
            // Reports the innermost exception's message, or a fixed fallback text when ex is null.
            while (ex != null && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex?.Message ?? "Error desconocido";
        }

        protected virtual async Task DeleteAllNotInSyncId(string syncId)
            => await Realm.GetInstance(App.RealmConfig).WriteAsync(tmpRealm =>
            {
                var all = tmpRealm.All<RM>();
                // Anything whose SyncId differs from this run's, whether saved by an earlier run
                // or created another way, is removed.
                var toDelete = all.Where(rm => rm.SyncId != syncId);
                tmpRealm.RemoveRange(toDelete);
            });

        public override void UpdateLocalCount()
        {
            var r = Realm.GetInstance(App.RealmConfig);
            // LastSuccessfulSync reflects the last completed Sync, not plain Download calls.
            LocalCount = r.All<RM>().Count();
            LastSuccessfulSync = _lastGlobalSync;
        }
    }
}
