/*
 * Fields every locally stored synced record carries: ids, modified flag, server entry number.
 */
using System;

namespace Warehouse.Services.Sync
{
    public interface ISyncLocalModel
    {
        String Id { get; set; }

        bool Modified { get; set; }

        String SyncId { get; set; }

        int ServerEntryNo { get; set; }
    }
}
