/*
 * Persists an outbound transfer document header in Realm, holding the destination address, line
 * count, assignment and sync bookkeeping such as Modified, SyncId, the server entry number and
 * queued deletions of lines and license plates. Enum-typed values are stored as int columns and
 * exposed through computed wrappers. Downloading, uploading and questionnaire status updates are
 * handed to a DocumentHelper typed over this header and OutboundTransferLine, so the helper does
 * the work while this class only holds the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders
{
    [Preserve(AllMembers = true)]
    public class OutboundTransferHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        #region Properties

        [PrimaryKey]
        [Preserve]
        public string Id { get; set; }

        [Preserve]
        public string No { get; set; }

        [Preserve]
        public bool Comment { get; set; }

        [Preserve]
        public string LocationCode { get; set; }

        [Preserve]
        public string TransferToCode { get; set; }

        [Preserve]
        public string TransferToName { get; set; }

        [Preserve]
        public string TransferToAddress { get; set; }

        [Preserve]
        public string TransferToAddress2 { get; set; }

        [Preserve]
        public string TransferToCity { get; set; }

        [Preserve]
        public string TransferToPostCode { get; set; }

        [Preserve]
        public string TransferToCountryRegionCode { get; set; }

        [Preserve]
        public string TransferToCounty { get; set; }

        [Preserve]
        public int LineCount { get; set; }


        [Preserve]
        public bool Modified { get; set; }

        [Preserve]
        public string SyncId { get; set; }

        [Preserve]
        public string AssignedUserId { get; set; }


        /// <summary>
        /// Entry numbers of lines that were queued for deletion from the server.
        /// </summary>
        [Preserve]
        public IList<int> DeletedLines { get; }


        /// <summary>
        /// License plate IDs of license plates queued for deletion from the server.
        /// </summary>
        [Preserve]
        public IList<int> DeletedLicensePlates { get; }


        [Preserve]
        public int ServerEntryNo { get; set; }

        [Preserve]
        public DateTimeOffset? AssignedOn { get; set; }

        [Preserve]
        public int Sorting { get; set; }


        /// <summary>
        /// Read-only cast of IntDocType, so the document type changes only by writing the int
        /// column.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        [Preserve]
        public int IntDocType { get; set; }


        public string StatusIcon => null;

        [Preserve]
        public string QuestionnaireCode { get; set; }


        public QuestionnaireStatus QuestionnaireStatus
        {
            // An invalidated Realm object reports Unknown instead of reading its int column.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;

            set
            {
                // Comparing with the current value skips the write and the notification when
                // nothing changes.
                if (QuestionnaireStatus == value) return;
                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        [Preserve]
        public int IntQuestionnaireStatus { get; set; }


        [Preserve]
        public bool DataDownloaded { get; set; }

        [Preserve]
        public bool NeedsRefresh { get; set; }

        [Preserve]
        private string Description_ { get; set; }

        public string Description
        {
            // Falls back to TransferToName when Description_ is null or empty, so assigning an
            // empty string shows the destination name again.
            get => !String.IsNullOrEmpty(Description_) ? Description_ : TransferToName;
            set
            {
                // The comparison uses the effective Description, fallback included. For example,
                // with Description_ null and TransferToName "North", assigning "North" returns
                // here and Description_ stays null.
                if (String.Equals(Description, value, StringComparison.Ordinal)) return;
                Description_ = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
        #endregion

        /// <summary>
        /// A new helper is created on every call, so no helper state carries over between
        /// operations.
        /// </summary>
        private DocumentHelper<OutboundTransferHeader, OutboundTransferLine> GetDocHelper() => new DocumentHelper<OutboundTransferHeader, OutboundTransferLine>();


        /// <summary>
        /// With onlyIfUnknown set, the helper's UpdateUnknownQuestionnaireStatus is used instead of
        /// the full update.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var docHelper = GetDocHelper();
            if (onlyIfUnknown)
                docHelper.UpdateUnknownQuestionnaireStatus(this);
            else
                docHelper.UpdateQuestionnaireStatus(this);
        }

        public async Task<bool> DownloadDataFromServer(bool force) =>
           await GetDocHelper().DownloadDataFromServer(this, force);

        public async Task<bool> SendChangesToServer() => await GetDocHelper().SendToServer(this, false, false);


        protected override void OnPropertyChanged(string propertyName)
        {
            // A change reported for the stored int column is also raised under the computed
            // QuestionnaireStatus name, so bindings to the enum refresh too.
            if (propertyName == nameof(IntQuestionnaireStatus))
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            base.OnPropertyChanged(propertyName);
        }
    }
}
