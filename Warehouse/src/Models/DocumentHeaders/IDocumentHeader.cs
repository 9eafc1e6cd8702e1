/*
 * Describes a warehouse document header as a locally stored record that is synced with the server.
 * On top of ISyncLocalModel's id, modified flag, sync id and server entry number, it carries the
 * document number, location, assignment, line count, sort order, type and questionnaire state. It
 * also declares async calls to download data from the server and send changes to it, each
 * returning a bool.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders
{
    public interface IDocumentHeader : ISyncLocalModel
    {
        string No { get; set; }

        string LocationCode { get; set; }

        bool Comment { get; set; }

        int LineCount { get; set; }

        DateTimeOffset? AssignedOn { get; set; }

        string AssignedUserId { get; set; }

        string Description { get; }

        int Sorting { get; set; }

        WarehouseDocType DocType { get; }

        int IntDocType { get; set; }

        bool DataDownloaded { get; set; }

        bool NeedsRefresh { get; set; }

        /// <summary>
        /// Get-only, so callers add to or clear these lists of deleted line and license-plate
        /// numbers in place rather than replacing them.
        /// </summary>
        IList<int> DeletedLines { get; }

        IList<int> DeletedLicensePlates { get; }

        string QuestionnaireCode { get; set; }

        QuestionnaireStatus QuestionnaireStatus { get; set; }

        string StatusIcon { get; }
        void UpdateQuestionnaireStatus(bool onlyIfUnknown = false);

        Task<bool> DownloadDataFromServer(bool force);
        Task<bool> SendChangesToServer();
    }
}
