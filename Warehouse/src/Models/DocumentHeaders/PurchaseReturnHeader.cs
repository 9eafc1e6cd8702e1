/*
 * Keeps a purchase return document header in a Realm database: vendor and ship-to details, sync
 * flags, assignment data and lists of deleted line and license plate numbers. Document type and
 * questionnaire status are stored as integers and read back through enum properties. Questionnaire
 * updates, server download and server send are handed to a DocumentHelper that is built anew on
 * every call. Realm change notifications for the stored questionnaire integer are passed on as
 * changes of the enum property.
 */
using System;
using System.Collections.Generic;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentHeaders
{
    #region Main Class

    [Preserve(AllMembers = true)]
    public class PurchaseReturnHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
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
        public string VendorNo { get; set; }
        [Preserve]
        public string VendorName { get; set; }
        [Preserve]
        public string ShipToAddress { get; set; }
        [Preserve]
        public string ShipToAddress2 { get; set; }
        [Preserve]
        public string ShipToCity { get; set; }
        [Preserve]
        public string ShipToPostCode { get; set; }
        [Preserve]
        public string ShipToCountryRegionCode { get; set; }
        [Preserve]
        public string ShipToCounty { get; set; }
        [Preserve]
        public int LineCount { get; set; }
        [Preserve]
        public bool Modified { get; set; }
        [Preserve]
        public string SyncId { get; set; }
        [Preserve]
        public string AssignedUserId { get; set; }
        /// <summary>
        /// Getter only: Realm supplies the list, so callers edit its items instead of assigning a
        /// new list.
        /// </summary>
        [Preserve]
        public IList<int> DeletedLines { get; }
        [Preserve]
        public IList<int> DeletedLicensePlates { get; }
        [Preserve]
        public int ServerEntryNo { get; set; }
        [Preserve]
        public DateTimeOffset? AssignedOn { get; set; }
        [Preserve]
        public int Sorting { get; set; }
        [Preserve]
        public int IntDocType { get; set; }
        /// <summary>
        /// A plain cast, so a stored integer with no matching enum member still yields a value
        /// without any error.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;
        public string StatusIcon => null;
        [Preserve]
        public string QuestionnaireCode { get; set; }
        [Preserve]
        public int IntQuestionnaireStatus { get; set; }
        public QuestionnaireStatus QuestionnaireStatus
        {
            // Once the object is no longer valid, for example deleted or its realm closed, Unknown
            // is returned instead of reading the stored integer.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // Compares through the getter, so assigning the current status writes nothing and
                // raises no event.
                if (QuestionnaireStatus == value)
                    return;

                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }
        [Preserve]
        public bool DataDownloaded { get; set; }
        [Preserve]
        public bool NeedsRefresh { get; set; }

        #region Custom Fields

        /// <summary>
        /// Stored text behind Description; it may be null or empty, in which case the vendor name
        /// is shown.
        /// </summary>
        [Preserve]
        string Description_ { get; set; }
        public string Description
        {
            get
            {
                // Example: Description_ null and VendorName "V1" gives "V1"; Description_ "R"
                // gives "R".
                if (!string.IsNullOrEmpty(Description_))
                    return Description_;

                return VendorName;
            }

            set
            {
                // Compares with the shown value, not the stored one, so assigning the vendor name
                // while Description_ is empty stores nothing.
                if (string.Equals(Description, value, StringComparison.Ordinal))
                    return;

                Description_ = value;
                RaisePropertyChanged(nameof(Description));
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// A new helper is created on every call, so no helper state carries over between calls.
        /// </summary>
        private DocumentHelper<PurchaseReturnHeader, PurchaseReturnLine> GetDocHelper()
        {
            return new DocumentHelper<PurchaseReturnHeader, PurchaseReturnLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetDocHelper();
            // True only fills in a status that is still unknown; false always recomputes it.
            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }

        public async System.Threading.Tasks.Task<bool> DownloadDataFromServer(bool force)
        {
            return await GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async System.Threading.Tasks.Task<bool> SendChangesToServer()
        {
            return await GetDocHelper().SendToServer(this, false, false);
        }

        #endregion

        #region Realm events

        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                // Realm reports changes to the stored integer, including changes from other
                // writes, so the enum wrapper's change is raised as well for bindings on it.
                case nameof(IntQuestionnaireStatus):
                    RaisePropertyChanged(nameof(QuestionnaireStatus));
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        #endregion
    }

    #endregion
}
