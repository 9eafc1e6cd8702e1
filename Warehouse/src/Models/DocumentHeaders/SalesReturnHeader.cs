/*
 * Persists a sales return document header in Realm, with customer, location, assignment and sync
 * fields. Questionnaire, download and upload work goes to a new DocumentHelper for
 * SalesReturnHeader and SalesReturnLine, created on each call. Enum values such as DocType and
 * QuestionnaireStatus are stored as integers and cast when read. Description falls back to
 * CustomerName when no text of its own is stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders
{
    public class SalesReturnHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        public string No { get; set; }

        public bool Comment { get; set; }

        public string LocationCode { get; set; }

        public string CustomerNo { get; set; }

        public string CustomerName { get; set; }

        public int LineCount { get; set; }

        public bool Modified { get; set; }

        public string SyncId { get; set; }

        public string AssignedUserId { get; set; }

        public IList<int> DeletedLines { get; }

        public IList<int> DeletedLicensePlates { get; }

        public int ServerEntryNo { get; set; }

        public DateTimeOffset? AssignedOn { get; set; }

        public int Sorting { get; set; }

        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        public int IntDocType { get; set; }

        public string StatusIcon => null;

        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            get
            {
                // IsValid is false once the object is deleted or its realm is closed, so the
                // stored integer is not read then and Unknown is reported instead.
                if (IsValid)
                    return (QuestionnaireStatus)IntQuestionnaireStatus;
                return QuestionnaireStatus.Unknown;
            }
            set
            {
                // The comparison goes through the getter, so an equal value causes no write and no
                // notification.
                if (QuestionnaireStatus == value)
                    return;
                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        public int IntQuestionnaireStatus { get; set; }

        public bool DataDownloaded { get; set; }

        public bool NeedsRefresh { get; set; }

        private string Description_ { get; set; }

        public string Description
        {
            get
            {
                // Example: with Description_ null or empty and CustomerName "C1", Description
                // returns "C1".
                if (!string.IsNullOrEmpty(Description_))
                    return Description_;
                return CustomerName;
            }
            set
            {
                // This compares against the effective value, so setting the current CustomerName
                // while no own text is stored does nothing and leaves Description_ empty.
                if (string.Equals(Description, value, StringComparison.Ordinal))
                    return;
                Description_ = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        private DocumentHelper<SalesReturnHeader, SalesReturnLine> GetDocHelper()
        {
            return new DocumentHelper<SalesReturnHeader, SalesReturnLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var docHelper = GetDocHelper();
            // The flag chooses UpdateUnknownQuestionnaireStatus instead of
            // UpdateQuestionnaireStatus on the helper.
            if (onlyIfUnknown)
                docHelper.UpdateUnknownQuestionnaireStatus(this);
            else
                docHelper.UpdateQuestionnaireStatus(this);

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
            // Changes are reported under the stored integer's name, so listeners bound to the
            // computed QuestionnaireStatus are notified here as well.
            if (propertyName == nameof(IntQuestionnaireStatus))
                RaisePropertyChanged(nameof(QuestionnaireStatus));

            base.OnPropertyChanged(propertyName);
        }
    }
}
