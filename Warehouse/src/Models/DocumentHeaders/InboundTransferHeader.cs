/*
 * Realm-stored header record for an inbound transfer document that also serves as a document
 * header and a sync model. DocType and QuestionnaireStatus are kept as plain ints and read back
 * through enum casts, and Description falls back to TransferFromName when no description of its
 * own is stored. Downloading, sending changes and questionnaire status updates are all handed to a
 * new DocumentHelper, which gets this header as its argument. OnPropertyChanged turns change
 * notices for the stored int into notices for the enum wrapper.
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
    [Preserve(AllMembers = true, Conditional = false)]
    public class InboundTransferHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        #region Properties
        #region ID

        /// <summary>
        /// Realm primary key, so no two stored headers may share an Id.
        /// </summary>
        [PrimaryKey][Preserve] public string Id { get; set; }

        #endregion ID

        #region No

        [Preserve] public string No { get; set; }

        #endregion No

        #region Comment

        [Preserve] public bool Comment { get; set; }

        #endregion Comment

        #region LocationCode

        [Preserve] public string LocationCode { get; set; }

        #endregion LocationCode

        #region TransferFromCode

        [Preserve] public string TransferFromCode { get; set; }

        #endregion TransferFromCode

        #region TransferFromName

        [Preserve] public string TransferFromName { get; set; }

        #endregion TransferFromName

        #region TransferFromAddress

        [Preserve] public string TransferFromAddress { get; set; }

        #endregion TransferFromAddress

        #region TransferFromAddress2

        [Preserve] public string TransferFromAddress2 { get; set; }

        #endregion TransferFromAddress2

        #region TransferFromCity

        [Preserve] public string TransferFromCity { get; set; }

        #endregion TransferFromCity

        #region TransferFromPostCode

        [Preserve] public string TransferFromPostCode { get; set; }

        #endregion TransferFromPostCode

        #region TransferFromCountryRegionCode

        [Preserve] public string TransferFromCountryRegionCode { get; set; }

        #endregion TransferFromCountryRegionCode

        #region TransferFromCounty

        [Preserve] public string TransferFromCounty { get; set; }

        #endregion TransferFromCounty

        #region LineCount

        [Preserve] public int LineCount { get; set; }

        #endregion LineCount

        #region Modified

        [Preserve] public bool Modified { get; set; }

        #endregion Modified

        #region SyncId

        [Preserve] public string SyncId { get; set; }

        #endregion SyncId

        #region AssignedUserId

        [Preserve] public string AssignedUserId { get; set; }

        #endregion AssignedUserId

        #region DeletedLines

        /// <summary>
        /// Has no setter because Realm supplies the list, so entries are added or removed in place
        /// and the list is never replaced.
        /// </summary>
        [Preserve] public IList<int> DeletedLines { get; }

        #endregion DeletedLines

        #region DeletedLicensePlates

        [Preserve] public IList<int> DeletedLicensePlates { get; }

        #endregion DeletedLicensePlates

        #region ServerEntryNo

        [Preserve] public int ServerEntryNo { get; set; }

        #endregion ServerEntryNo

        #region AssignedOn

        [Preserve] public DateTimeOffset? AssignedOn { get; set; }

        #endregion AssignedOn

        #region Sorting

        [Preserve] public int Sorting { get; set; }

        #endregion Sorting

        #region DocType

        /// <summary>
        /// Plain cast with no range check: an int that no WarehouseDocType member has becomes an
        /// unnamed enum value, not an error.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        #region IntDocType

        [Preserve] public int IntDocType { get; set; }

        #endregion IntDocType

        #endregion DocType

        #region Status

        /// <summary>
        /// This header type never has a status icon.
        /// </summary>
        public string StatusIcon => null;

        #endregion Status

        #region Questionnaire

        #region QuestionnaireCode

        [Preserve] public string QuestionnaireCode { get; set; }

        #endregion QuestionnaireCode

        #region QuestionnaireStatus

        public QuestionnaireStatus QuestionnaireStatus
        {
            // When the object is no longer valid (for example after it was deleted), this returns
            // Unknown and does not read the stored int.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // Compares with the current value first, so setting the same status writes nothing
                // and raises no notice.
                if (QuestionnaireStatus == value)
                {
                    return;
                }
                IntQuestionnaireStatus = (int)value;

                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        #region IntQuestionnaireStatus

        [Preserve] public int IntQuestionnaireStatus { get; set; }

        #endregion IntQuestionnaireStatus

        #endregion QuestionnaireStatus

        #endregion Questionnaire

        #region Another

        #region DataDownloaded

        [Preserve] public bool DataDownloaded { get; set; }

        #endregion DataDownloaded

        #region NeedsRefresh

        [Preserve] public bool NeedsRefresh { get; set; }

        #endregion NeedsRefresh

        #region Description_

        /// <summary>
        /// Stored description; null or empty means Description shows TransferFromName.
        /// </summary>
        [Preserve] private string Description_ { get; set; }

        public string Description
        {
            get
            {
                // Example: with Description_ empty and TransferFromName "Main Store", Description
                // returns "Main Store".
                if (!string.IsNullOrEmpty(Description_))
                {
                    return Description_;
                }
                return TransferFromName;
            }
            set
            {
                // Compares with the shown value, not the stored one: setting Description to the
                // current TransferFromName while Description_ is empty is skipped, so Description_
                // stays empty.
                if (string.Equals(Description, value))
                {
                    return;
                }

                Description_ = value;

                RaisePropertyChanged(nameof(Description));
            }
        }

        #endregion Description_

        #endregion Another
        #endregion Properties

        #region Method
        /// <summary>
        /// Each call builds a new helper, so no helper state is kept between calls on this header.
        /// </summary>
        private DocumentHelper<InboundTransferHeader, InboundTransferLine> GetDocHelper()
        {
            return new DocumentHelper<InboundTransferHeader, InboundTransferLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var docHelper = GetDocHelper();
            // When onlyIfUnknown is true, the unknown-only update is used; otherwise the status is
            // always recomputed.
            if (onlyIfUnknown)
            {
                docHelper.UpdateUnknownQuestionnaireStatus(this);
            }
            else
            {
                docHelper.UpdateQuestionnaireStatus(this);
            }
        }

        public async Task<bool> DownloadDataFromServer(bool force)
        {
            // The force flag is passed on as given, and the helper's bool result is returned.
            return await GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async Task<bool> SendChangesToServer()
        {
            // Both flags go to the helper as false.
            return await GetDocHelper().SendToServer(this, false, false);
        }
        #endregion Method

        #region Overrides

        protected override void OnPropertyChanged(string propertyName)
        {
            // A change notice for the stored int also raises one for QuestionnaireStatus, so
            // listeners bound to the enum see changes that set IntQuestionnaireStatus directly.
            // The base call still runs, so the original notice is not lost.
            if (propertyName == nameof(IntQuestionnaireStatus))
            {
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
            base.OnPropertyChanged(propertyName);
        }
        #endregion Overrides
    }
}
