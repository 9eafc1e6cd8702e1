/*
 * A sales order header persisted in Realm, with enums stored as int columns and exposed through
 * computed wrappers. Questionnaire status updates, downloading and sending are each handed to a
 * new DocumentHelper. The OnPropertyChanged override makes a change to the stored int also notify
 * listeners of the enum wrapper.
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
    public class SalesOrderHeader : RealmObject, ISyncLocalModel, IDocumentHeader
    {
        #region Properties

        [PrimaryKey, Preserve, WovenProperty]
        public string Id { get; set; }

        [Preserve, WovenProperty]
        public string No { get; set; }

        [Preserve, WovenProperty]
        public bool Comment { get; set; }

        [Preserve, WovenProperty]
        public string LocationCode { get; set; }

        [Preserve, WovenProperty]
        public string CustomerNo { get; set; }

        [Preserve, WovenProperty]
        public string CustomerName { get; set; }

        [Preserve, WovenProperty]
        public string ShipToAddress { get; set; }

        [Preserve, WovenProperty]
        public string ShipToAddress2 { get; set; }

        [Preserve, WovenProperty]
        public string ShipToCity { get; set; }

        [Preserve, WovenProperty]
        public string ShipToPostCode { get; set; }

        [Preserve, WovenProperty]
        public string ShipToCountryRegionCode { get; set; }

        [Preserve, WovenProperty]
        public string ShipToCounty { get; set; }

        [Preserve, WovenProperty]
        public int LineCount { get; set; }

        [Preserve, WovenProperty]
        public bool Modified { get; set; }

        [Preserve, WovenProperty]
        public string SyncId { get; set; }

        [Preserve, WovenProperty]
        public string AssignedUserId { get; set; }

        [Preserve, WovenProperty]
        public IList<int> DeletedLines { get; }

        [Preserve, WovenProperty]
        public IList<int> DeletedLicensePlates { get; }

        [Preserve, WovenProperty]
        public int ServerEntryNo { get; set; }

        [Preserve, WovenProperty]
        public DateTimeOffset? AssignedOn { get; set; }

        [Preserve, WovenProperty]
        public int Sorting { get; set; }

        /// <summary>
        /// The cast does no range check, so an int with no matching member gives an unnamed enum
        /// value instead of an exception.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        [Preserve, WovenProperty]
        public int IntDocType { get; set; }

        public string StatusIcon => null;

        [Preserve, WovenProperty]
        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            // The getter returns Unknown when IsValid is not true, so it never reads a column of a
            // deleted or invalidated object.
            get => Equals(IsValid, true) ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // The comparison uses the getter. On an invalid object, setting Unknown therefore
                // does nothing. On a managed object, the write needs an open Realm write
                // transaction.
                if (QuestionnaireStatus == value)
                    return;

                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged();
            }
        }

        [Preserve, WovenProperty]
        public int IntQuestionnaireStatus { get; set; }

        [Preserve, WovenProperty]
        public bool DataDownloaded { get; set; }

        [Preserve, WovenProperty]
        public bool NeedsRefresh { get; set; }

        /// <summary>
        /// This holds the persisted text. The public Description falls back to CustomerName when it
        /// is null or empty. For example, if Description_ is "" and CustomerName is "Acme",
        /// Description reads "Acme".
        /// </summary>
        [Preserve, WovenProperty]
        string Description_ { get; set; }
        public string Description
        {
            get => string.IsNullOrEmpty(Description_) ? CustomerName : Description_;
            set
            {
                // The comparison is against the effective value. Assigning the current customer
                // name while Description_ is empty is therefore ignored, and the fallback stays in
                // place.
                if (string.Equals(Description, value, StringComparison.Ordinal))
                    return;

                Description_ = value;
                RaisePropertyChanged(nameof(Description));
            }
        }
        #endregion

        /// <summary>
        /// A new helper is built on each call, so the helper keeps no state between operations on
        /// this header.
        /// </summary>
        DocumentHelper<SalesOrderHeader, SalesOrderLine> GetDocHelper() => new DocumentHelper<SalesOrderHeader, SalesOrderLine>();

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var docHelper = GetDocHelper();
            if (onlyIfUnknown)
                docHelper.UpdateUnknownQuestionnaireStatus(this);
            else
                docHelper.UpdateQuestionnaireStatus(this);
        }

        public async Task<bool> DownloadDataFromServer(bool force)
            => await GetDocHelper().DownloadDataFromServer(this, force);
        public async Task<bool> SendChangesToServer()
            => await GetDocHelper().SendToServer(this, false, false);

        protected override void OnPropertyChanged(string propertyName)
        {
            // Woven setters report the stored name IntQuestionnaireStatus. Forwarding it keeps
            // bindings on the computed QuestionnaireStatus current, whichever code path wrote the
            // int.
            if(string.Equals(propertyName, nameof(IntQuestionnaireStatus), StringComparison.Ordinal))
                RaisePropertyChanged(nameof(QuestionnaireStatus));
            base.OnPropertyChanged(propertyName);
        }
    }
}
