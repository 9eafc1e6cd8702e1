/*
 * A Realm-stored pick document header that keeps its enum values as ints and hands questionnaire
 * status updates, downloads and uploads to a new DocumentHelper<PickHeader, PickLine> on each
 * call. QuestionnaireStatus wraps IntQuestionnaireStatus, and OnPropertyChanged passes changes of
 * the int on to the enum property so listeners of either are notified.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Warehouse.Services.Sync;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;

namespace Warehouse.Models.DocumentHeaders
{
    public class PickHeader : RealmObject, IDocumentHeader, ISyncLocalModel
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
        public System.DateTimeOffset? AssignedOn { get; set; }
        public int Sorting { get; set; }
        /// <summary>
        /// A plain cast, so a stored number with no matching enum member gives an unnamed enum
        /// value rather than an error.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType) IntDocType;

        public int IntDocType { get; set; }
        public string StatusIcon => null;

        public string QuestionnaireCode { get; set; }
        public QuestionnaireStatus QuestionnaireStatus
        {
            // If the object is no longer valid (deleted, or its realm closed), this returns
            // Unknown instead of reading the stored int.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // Skips unchanged values so no extra change notification fires; the comparison
                // goes through the getter, so an invalid object compares as Unknown.
                if (QuestionnaireStatus == value)
                    return;
                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged();
            }
        }

        public int IntQuestionnaireStatus { get; set; }

        public bool DataDownloaded { get; set; }

        public bool NeedsRefresh { get; set; }

        public string Description { get; set; }


        private DocumentHelper<PickHeader, PickLine> GetDocHelper()
        {
            return new DocumentHelper<PickHeader, PickLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetDocHelper();
            // The default false takes the helper's full update rather than the unknown-only one.
            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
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
            // Raises a notification for the enum property when its backing int changes, so
            // bindings to either one are refreshed.
            if (propertyName == nameof(IntQuestionnaireStatus))
            {
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
            base.OnPropertyChanged(propertyName);
        }
    }
}
