/*
 * Persists a put-away document header through Realm, storing the document type and questionnaire
 * status as integers and exposing them as enums. Status refresh, server download and upload are
 * each handed to a new DocumentHelper built per call. Any change to the stored status integer also
 * raises a change notice for the enum property, so listeners on either name update.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders
{
    public class PutAwayHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string No { get; set; }
        public string LocationCode { get; set; }
        public bool Comment { get; set; }
        public int LineCount { get; set; }
        public bool Modified { get; set; }
        public string SyncId { get; set; }
        public string AssignedUserId { get; set; }
        public IList<int> DeletedLines { get; }
        public IList<int> DeletedLicensePlates { get; }
        public int ServerEntryNo { get; set; }
        public DateTimeOffset? AssignedOn { get; set; }
        public int Sorting { get; set; }
        /// <summary>
        /// The cast has no range check, so a stored integer outside the defined members still
        /// yields an enum value.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType) IntDocType;
        public int IntDocType { get; set; }
        public string StatusIcon => null;
        public string QuestionnaireCode { get; set; }
        public QuestionnaireStatus QuestionnaireStatus
        {
            // An object Realm no longer reports as valid reads as Unknown rather than touching the
            // stored integer.
            get => IsValid ? (QuestionnaireStatus) IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // Compares through the getter, so on an invalid object setting Unknown returns
                // early and writes nothing.
                if (QuestionnaireStatus == value) return;
                IntQuestionnaireStatus = (int) value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }
        public int IntQuestionnaireStatus { get; set; }
        public bool DataDownloaded { get; set; }
        public bool NeedsRefresh { get; set; }
        public string Description { get; set; }


        private DocumentHelper<PutAwayHeader, PutAwayLine> GetDocHelper()
        {
            return new DocumentHelper<PutAwayHeader, PutAwayLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetDocHelper();
            // When the flag is true, the helper's unknown-status path is used instead of the full
            // update.
            if (onlyIfUnknown)
            {
                helper.UpdateUnknownQuestionnaireStatus(this);
            }
            else
            {
                helper.UpdateQuestionnaireStatus(this);
            }
        }

        public async Task<bool> DownloadDataFromServer(bool force)
        {
            return await GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async Task<bool> SendChangesToServer()
        {
            return await GetDocHelper().SendToServer(this, false, false);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Realm reports changes under the persisted integer's name, so this re-raises them for
            // the computed enum property.
            if (propertyName == nameof(IntQuestionnaireStatus))
            {
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
            base.OnPropertyChanged(propertyName);
        }
    }
}
