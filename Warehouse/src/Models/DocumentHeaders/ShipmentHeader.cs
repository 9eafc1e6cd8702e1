/*
 * Realm-persisted shipment document header that holds server fields, sync flags and questionnaire
 * state. Download, upload and questionnaire-status refresh are handed to a new
 * DocumentHelper<ShipmentHeader, ShipmentLine> on each call, with the header passed as the
 * argument. Enum values are stored as ints (IntDocType, IntQuestionnaireStatus) and exposed
 * through cast wrappers. OnPropertyChanged passes a change of the stored status int on to
 * listeners of the QuestionnaireStatus wrapper.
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
    
    /// <summary>
    /// Preserve keeps members from being removed by the linker, since Realm and bindings reach them
    /// by reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ShipmentHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        [PrimaryKey]
        [Preserve(AllMembers = true)]
        public string Id { get; set; }

        [Preserve(AllMembers = true)]
        public string No { get; set; }

        [Preserve(AllMembers = true)]
        public string LocationCode { get; set; }

        [Preserve(AllMembers = true)]
        public string ExternalDocumentNo { get; set; }

        [Preserve(AllMembers = true)]
        public string ShippingAgentCode { get; set; }

        [Preserve(AllMembers = true)]
        public string ShippingAgentName { get; set; }

        [Preserve(AllMembers = true)]
        public bool Comment { get; set; }

        [Preserve(AllMembers = true)]
        public int LineCount { get; set; }

        [Preserve(AllMembers = true)]
        public bool Modified { get; set; }

        [Preserve(AllMembers = true)]
        public string SyncId { get; set; }

        [Preserve(AllMembers = true)]
        public string AssignedUserId { get; set; }

        [Preserve(AllMembers = true)]
        public bool PickPending { get; set; }

        /// <summary>
        /// Realm list properties have only a getter: callers change the items in the list and never
        /// replace the list itself.
        /// </summary>
        [Preserve(AllMembers = true)]
        public IList<int> DeletedLines { get; }

        [Preserve(AllMembers = true)]
        public IList<int> DeletedLicensePlates { get; }

        [Preserve(AllMembers = true)]
        public int ServerEntryNo { get; set; }

        [Preserve(AllMembers = true)]
        public DateTimeOffset? AssignedOn { get; set; }
        
        [Preserve(AllMembers = true)]
        public int Sorting { get; set; }

        /// <summary>
        /// The int is cast with no check, so a stored number with no matching member gives an
        /// unnamed enum value.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        [Preserve(AllMembers = true)]
        public int IntDocType { get; set; }

        /// <summary>
        /// The icon exists only while a pick is pending; null means no icon is shown.
        /// </summary>
        public string StatusIcon => PickPending ? "\uF475" : null;


        [Preserve(AllMembers = true)]
        public string QuestionnaireCode { get; set; }
        public QuestionnaireStatus QuestionnaireStatus
        {
            get
            {
                // When the object is no longer valid, for example after it has been removed from
                // the realm, the stored int is not read and Unknown is returned.
                return IsValid
                    ? (QuestionnaireStatus) IntQuestionnaireStatus
                    : QuestionnaireStatus.Unknown;
            }
            set
            {
                // Setting the value it already has does nothing: no write and no notification. A
                // managed object can only be changed inside a write transaction.
                if (QuestionnaireStatus == value)
                    return;

                IntQuestionnaireStatus = (int) value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        [Preserve(AllMembers = true)]
        public int IntQuestionnaireStatus { get; set; }

        [Preserve(AllMembers = true)]
        public bool DataDownloaded { get; set; }

        [Preserve(AllMembers = true)]
        public bool NeedsRefresh { get; set; }

        [Preserve(AllMembers = true)]
        public string Description { get; set; }

        #region Helper methods
        
        private DocumentHelper<ShipmentHeader, ShipmentLine> GetDocHelper() => new DocumentHelper<ShipmentHeader, ShipmentLine>();
        
        /// <summary>
        /// When onlyIfUnknown is true the work goes to UpdateUnknownQuestionnaireStatus; otherwise
        /// it goes to UpdateQuestionnaireStatus. Both receive this header.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetDocHelper();

            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }

        /// <summary>
        /// Passes force on unchanged and returns whatever the helper reports.
        /// </summary>
        public async Task<bool> DownloadDataFromServer(bool force)
        {
            return await GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async Task<bool> SendChangesToServer()
        {
            // Sends this header through the helper with both boolean arguments set to false.
            return await GetDocHelper().SendToServer(this, false, false);
        }

        #endregion
        
        protected override void OnPropertyChanged(string propertyName)
        {
            // Realm reports changes under the name of the stored property. Raising
            // QuestionnaireStatus as well keeps bindings on the enum wrapper current when
            // IntQuestionnaireStatus changes through any write.
            if (propertyName == nameof(IntQuestionnaireStatus))
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            
            base.OnPropertyChanged(propertyName);
        }
    }
}
