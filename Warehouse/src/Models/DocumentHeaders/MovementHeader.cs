/*
 * A Realm-stored movement document header that keeps the document number, location, sync
 * bookkeeping and questionnaire state. Download, upload and questionnaire-status work is handed to
 * a new DocumentHelper typed for movement headers and lines. Enum values are stored as ints and
 * read through typed wrapper properties.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders {
    [Preserve(true, false)]
    public class MovementHeader : RealmObject, IDocumentHeader, ISyncLocalModel {
        //--------------------------------------------------------------------------------
        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }
        [Preserve]
        public string No { get; set; }
        [Preserve]
        public string LocationCode { get; set; }
        [Preserve]
        public bool Comment { get; set; }
        [Preserve]
        public int LineCount { get; set; }
        [Preserve]
        public bool Modified { get; set; }
        [Preserve]
        public string SyncId { get; set; }
        [Preserve]
        public string AssignedUserId { get; set; }
        /// <summary>
        /// Realm owns this list and it has no setter, so callers change its items rather than
        /// replacing it; the same holds for DeletedLicensePlates.
        /// </summary>
        [Preserve]
        public IList<int> DeletedLines { get; }
        [Preserve]
        public IList<int> DeletedLicensePlates { get; }
        [Preserve]
        public int ServerEntryNo { get; set; }
        [Preserve]
        public DateTimeOffset? AssignedOn { get; set; }
        //----------
        [Preserve]
        public int Sorting { get; set; }
        /// <summary>
        /// Cast from IntDocType on each read, with no setter, so changing IntDocType is the only
        /// way to change it.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType) IntDocType;
        [Preserve]
        public int IntDocType { get; set; }
        public string StatusIcon => null;
        //----------
        [Preserve]
        public string QuestionnaireCode { get; set; }
        public QuestionnaireStatus QuestionnaireStatus {
            // Returns Unknown instead of reading the stored int once IsValid is false, as after
            // the object is deleted or its realm is closed.
            get => IsValid ? (QuestionnaireStatus) IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set {
                // An unchanged value causes no write and no notification.
                if (QuestionnaireStatus == value) return;
                IntQuestionnaireStatus = (int) value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        [Preserve]
        public int IntQuestionnaireStatus { get; set; }

        /// <summary>
        /// A change to the stored int is also announced as a QuestionnaireStatus change, so
        /// anything bound to the typed property sees it.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName) {
            if (propertyName == nameof(IntQuestionnaireStatus))
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            base.OnPropertyChanged(propertyName);
        }
        //--------------------------------------------------------------------------------
        private DocumentHelper<MovementHeader, MovementLine> GetDocHelper() {
            // A new helper is made on each call, so no helper state carries over between calls.
            return new DocumentHelper<MovementHeader, MovementLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false) {
            var docHelper = GetDocHelper();
            if (onlyIfUnknown)
                docHelper.UpdateUnknownQuestionnaireStatus(this);
            else
                docHelper.UpdateQuestionnaireStatus(this);
        }

        public async Task<bool> DownloadDataFromServer(bool force) {
            return await GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async Task<bool> SendChangesToServer() {
            // Passes false for both of SendToServer's flags.
            return await GetDocHelper().SendToServer(this, false, false);
        }

        //--------------------------------------------------------------------------------
        [Preserve]
        public bool DataDownloaded { get; set; }

        [Preserve]
        public bool NeedsRefresh { get; set; }

        [Preserve]
        public string Description { get; set; }
    }
}
