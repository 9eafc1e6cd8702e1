/*
 * A receipt document header persisted in Realm that stores its document type and questionnaire
 * status as integers and exposes them as enums. The questionnaire status property reads the stored
 * int only while the object is valid, and change notifications for the int are forwarded under the
 * enum property's name. Questionnaire updates, server downloads and uploads are each delegated to
 * a new DocumentHelper paired with ReceiptLine. CreateRandom builds unsaved sample headers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Realms;
using System.ComponentModel;
using Warehouse.Models.Questionnaires;
using Warehouse.Models.DocumentLines;
using Warehouse.Services.Sync;
using Warehouse.Helpers;

namespace Warehouse.Models.DocumentHeaders
{
    [Preserve(AllMembers = true)]

    public class ReceiptHeader : RealmObject, IDocumentHeader, ISyncLocalModel
    {
        [PrimaryKey][Preserve]
        public string Id { get; set; }

        [Preserve]
        public string No { get; set; }

        [Preserve]
        public string LocationCode { get; set; }

        [Preserve]
        public DateTimeOffset? AssignedOn { get; set; }

        [Preserve]
        public int DocumentStatus { get; set; }

        [Preserve]
        public DateTimeOffset PostingDate { get; set; }

        [Preserve]
        public string VendorShipmentNo { get; set; }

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

        [Preserve]
        public IList<int> DeletedLines { get; }

        [Preserve]
        public IList<int> DeletedLicensePlates { get; }

        [Preserve]
        public int ServerEntryNo { get; set; }

        [Preserve]
        public int Sorting { get; set; }

        /// <summary>
        /// The cast is unchecked, so a stored int with no matching WarehouseDocType member yields
        /// an unnamed enum value rather than an error.
        /// </summary>
        public WarehouseDocType DocType { get { return (WarehouseDocType)IntDocType; } }

        [Preserve]
        public int IntDocType { get; set; }

        public string StatusIcon { get { return null; } }

        [Preserve]
        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            get
            {
                // Reading a property of a deleted or invalidated Realm object throws, so an
                // invalid header reports Unknown instead.
                if (this.IsValid)
                {
                    return (QuestionnaireStatus)this.IntQuestionnaireStatus;
                }
                else
                {
                    return QuestionnaireStatus.Unknown;
                }
            }
            set
            {
                // Compares through the getter, so setting Unknown on an invalid header returns
                // early without touching the stored int.
                if (this.QuestionnaireStatus == value)
                {
                    return;
                }
                this.IntQuestionnaireStatus = (int)value;
                this.RaisePropertyChanged("QuestionnaireStatus");
            }
        }

        [Preserve]
        public int IntQuestionnaireStatus { get; set; }

        [Preserve]
        public bool DataDownloaded { get; set; }

        [Preserve]
        public bool NeedsRefresh { get; set; }

        [Preserve]
        public string Description { get; set; }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Realm notifies under the stored int's name, for example after a write made
            // elsewhere, so the enum property is announced as well for bindings that watch it.
            if (propertyName == nameof(this.IntQuestionnaireStatus))
            {
                this.RaisePropertyChanged("QuestionnaireStatus");
            }
            base.OnPropertyChanged(propertyName);
        }

        [Preserve]
        public ReceiptHeader() { }

        private static Random _rnd;

        /// <summary>
        /// Returns a new instance with random data
        /// </summary>
        public static ReceiptHeader CreateRandom()
        {
            if (_rnd == null)
            {
                _rnd = new Random();
            }

            // Next(0, 100) yields 0 to 99 and pads it to eight digits, so 7 becomes "Re00000007",
            // used as both Id and No.
            var seed = "Re" + _rnd.Next(0, 100).ToString().PadLeft(8, '0');
            return (new ReceiptHeader()
            {
                Id = seed,
                No = seed,
                LocationCode = "BLANCO",
                LineCount = _rnd.Next(0, 999)
            });
        }


        /// <summary>
        /// A new helper on each call, so no helper state carries over between operations.
        /// </summary>
        private DocumentHelper<ReceiptHeader, ReceiptLine> GetDocHelper()
        {
            return new DocumentHelper<ReceiptHeader, ReceiptLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var docHelper = this.GetDocHelper();
            if (onlyIfUnknown)
            {
                // With onlyIfUnknown set, the call is routed to the helper method that handles
                // headers whose status is still unknown.
                docHelper.UpdateUnknownQuestionnaireStatus(this);
            }
            else
            {
                docHelper.UpdateQuestionnaireStatus(this);
            }
        }

        public async Task<bool> DownloadDataFromServer(bool force)
        {
            // Returns the helper's bool result, with force passed through unchanged.
            return await this.GetDocHelper().DownloadDataFromServer(this, force);
        }

        public async Task<bool> SendChangesToServer()
        {
            return await this.GetDocHelper().SendToServer(this, false, false);
        }
    }
}
