/*
 * Defines a receipt line stored in a Realm database and shown through property-change
 * notifications. Some values are stored as ints or in the order's own unit, and read-only wrappers
 * cast them or convert them to the base unit. The OnPropertyChanged override maps changes on
 * stored fields to the wrappers that depend on them. Questionnaire status updates go to a
 * document-line helper, and CreateRandom builds a sample line from random items and bins.
 */
using System;
using System.Linq;
using Realms;
using Realms.Sync;
using Warehouse.Helpers;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    [Realms.Preserve(AllMembers = true)]
    public class ReceiptLine : RealmObject, IDocumentLine, ISyncLocalModel
    {

        #region "Realm"

        [PrimaryKey, Realms.Preserve]
        public string Id { get; set; }
        [Realms.Indexed, Realms.Preserve]
        public string No { get; set; }
        /// <summary>
        /// Not stored: the cast accepts any stored int, including values the enum does not define.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;
        [Realms.Preserve]
        public int IntDocType { get; set; }
        [Realms.Preserve]
        public string QuestionnaireCode { get; set; }

        /// <summary>
        /// Returns Unknown once the object is no longer valid, for example after it is deleted. The
        /// setter skips equal values, then stores the int and raises the notification itself.
        /// </summary>
        public QuestionnaireStatus QuestionnaireStatus
        {
            get
            {
                return IsValid ? (QuestionnaireStatus)this.IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            }

            set
            {
                if (this.QuestionnaireStatus == value)
                    return;

                this.IntQuestionnaireStatus = (int)value;
                OnPropertyChanged(nameof(QuestionnaireStatus));
            }
        }
        [Realms.Preserve]
        public int IntQuestionnaireStatus { get; set; }
        [Realms.Preserve]
        public int LineNo { get; set; }
        [Realms.Preserve]
        public string SourceNo { get; set; }
        [Realms.Preserve]
        public string LocationCode { get; set; }
        [Realms.Preserve]
        public bool HasSublines { get; set; }
        [Realms.Indexed, Realms.Preserve]
        public string BinCode { get; set; }
        [Realms.Indexed, Realms.Preserve]
        public string ItemNo { get; set; }
        [Realms.Preserve]
        public decimal Quantity { get; set; }
        [Realms.Preserve]
        public decimal QtyOutstanding { get; set; }

        /// <summary>
        /// The outstanding quantity in the base unit, rounded to 5 decimals. For example, 3
        /// outstanding at 12 per unit gives 36. Nothing is stored for it. The setter only raises a
        /// notification when the value differs, so a binding that writes to it never changes data.
        /// </summary>
        public decimal QtyOutstandingBase
        {
            get
            {
                return IsValid ? Math.Round(this.QtyOutstanding * this.QtyPerUnitOfMeasure, 5) : 0;
            }

            set
            {
                if (Decimal.Equals(this.QtyOutstandingBase, value))
                    return;

                OnPropertyChanged(nameof(QtyOutstandingBase));
            }
        }

        /// <summary>
        /// Another name for QtyToReceive that reads 0 on an invalid object. Setting it writes
        /// QtyToReceive and raises the base-unit notification before its own.
        /// </summary>
        public decimal SelectedQuantity
        {
            get
            {
                return IsValid ? this.QtyToReceive : 0;
            }
            set
            {
                if (Decimal.Equals(this.SelectedQuantity, value))
                    return;

                this.QtyToReceive = value;
                OnPropertyChanged(nameof(SelectedQuantityBase));
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }
        /// <summary>
        /// SelectedQuantity times QtyPerUnitOfMeasure, rounded to 5 decimals, so 2 selected at 0.5
        /// per unit gives 1. Like QtyOutstandingBase, the setter stores nothing and only raises a
        /// notification.
        /// </summary>
        public decimal SelectedQuantityBase
        {
            get
            {
                return Math.Round(this.SelectedQuantity * this.QtyPerUnitOfMeasure, 5);
            }
            set
            {
                if (Decimal.Equals(this.SelectedQuantityBase, value))
                    return;

                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }

        [Realms.Preserve]
        public bool UsingBaseUnitOfMeasure { get; set; }
        [Realms.Preserve]
        public decimal QtyToReceive { get; set; }
        [Realms.Preserve]
        public decimal QtyReceived { get; set; }
        [Realms.Preserve]
        public string SelectedBinCode { get; set; }
        [Realms.Preserve]
        public string UnitOfMeasureCode { get; set; }
        [Realms.Preserve]
        public string BaseUnitOfMeasureCode { get; set; }
        [Realms.Preserve]
        public decimal QtyPerUnitOfMeasure { get; set; }
        [Realms.Preserve]
        public decimal MaxQuantity { get; set; }

        [Realms.Preserve]
        public string VariantCode { get; set; } = "";
        [Realms.Preserve]
        public string Description { get; set; }
        [Realms.Preserve]
        public string ExtraInfo { get; set; }
        [Realms.Preserve]
        public string LotNo { get; set; } = "";
        [Realms.Preserve]
        public bool LockedLotNo { get; set; }
        [Realms.Preserve]
        public string SerialNo { get; set; } = "";
        [Realms.Preserve]
        public bool LockedSerialNo { get; set; }
        [Realms.Preserve]
        public int Sorting { get; set; }
        [Realms.Preserve]
        public bool Modified { get; set; }
        [Realms.Indexed, Realms.Preserve]
        public string ParentLineId { get; set; }
        [Realms.Preserve]
        public bool Completed { get; set; }
        [Realms.Preserve]
        public string SyncId { get; set; }
        [Realms.Preserve]
        public int ServerEntryNo { get; set; }
        [Realms.Preserve]
        public int SublineNo { get; set; }
        [Realms.Preserve]
        public DateTimeOffset? ExpirationDate { get; set; }
        [Realms.Preserve]
        public string ActionType { get; set; }
        [Realms.Preserve]
        public bool IsContainer { get; set; }
        [Realms.Preserve]
        public bool HasContents { get; set; }
        [Realms.Preserve]
        public bool IncludedInContainer { get; set; }
        [Realms.Preserve]
        public string SelectedLicensePlateId { get; set; } = "";

        #endregion

        #region "Not Realm"
        /// <summary>
        /// Any non-null ParentLineId counts, including an empty string.
        /// </summary>
        public bool IsSubline
        {
            get
            {
                return this.IsValid && this.ParentLineId != null;
            }
        }
        public bool HasTracking
        {
            get
            {
                // Lot or serial values that are empty or only whitespace do not count as tracking,
                // so the empty-string defaults mean no tracking.
                return this.IsValid && (!string.IsNullOrWhiteSpace(this.SerialNo) || !string.IsNullOrWhiteSpace(this.LotNo));
            }
        }
        public bool CanBeDeleted
        {
            get
            {
                // && binds tighter than ||, so this reads as (IsContainer && !HasContents) ||
                // IsSubline: an empty container, or any subline.
                return IsContainer && !HasContents || IsSubline;
            }
        }

        /// <summary>
        /// Maps a change on a stored field to the computed names that depend on it. It then always
        /// passes the original name to the base, so both notifications fire. StatusColor is raised
        /// by string because it is not declared in this class.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(IntQuestionnaireStatus):                    
                    // Keeps bindings on the typed status in step when only the stored int changes.
                    RaisePropertyChanged(nameof(QuestionnaireStatus));
                    break;
                case nameof(QtyToReceive):
                    RaisePropertyChanged(nameof(SelectedQuantity));
                    RaisePropertyChanged("StatusColor");
                    break;
                
                case nameof(HasContents):
                    RaisePropertyChanged(nameof(CanBeDeleted));
                    break;
            }
            
            base.OnPropertyChanged(propertyName);
        }
        #endregion


        /// <summary>
        /// A new helper is created on every call, so no helper state carries over between calls.
        /// </summary>
        private DocumentLineHelper<Models.DocumentHeaders.ReceiptHeader, ReceiptLine> GetLineHelper()
        {
            return new DocumentLineHelper<Models.DocumentHeaders.ReceiptHeader, ReceiptLine>();
        }

        /// <summary>
        /// With onlyIfUnknown set, the helper's unknown-only update runs; otherwise the full status
        /// update runs.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetLineHelper();

            if(onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }


        #region "Create Random lines"

        /// <summary>
        /// One generator shared by all calls. It is created on first use, so repeated calls do not
        /// each seed a new Random.
        /// </summary>
        private static Random _rnd;
        public static ReceiptLine CreateRandom(Models.DocumentHeaders.ReceiptHeader receiptHeader)
        {
            if (_rnd == null)
                _rnd = new Random();

            string uuid = $"{Guid.NewGuid()}";

            // Reads items and bins from the realm opened with App.RealmConfig.
            var realm = Realm.GetInstance(App.RealmConfig);

            // Both tables need at least one row: with zero rows the upper bound becomes -1, and
            // Random.Next throws ArgumentOutOfRangeException.
            var itemCount = realm.All<Models.Item>().Count() - 1;
            var item = realm.All<Models.Item>().ElementAt(_rnd.Next(0, itemCount));

            var binCount = realm.All<Bin>().Count() - 1;
            var bin = realm.All<Bin>().ElementAt(_rnd.Next(0, binCount));
            // The line is created but not added to any realm here. LineNo is 0 to 998, and lot and
            // serial numbers are 0 to 9998 as strings. Because ParentLineId is an empty string,
            // IsSubline is true for these lines.
            return new ReceiptLine()
            {
                Id = uuid,
                No = receiptHeader.No,
                LocationCode = "BLANCO",
                BinCode = bin.Code,
                LineNo = _rnd.Next(0, 999),
                Description = item.Description,
                ItemNo = item.No,
                LotNo = _rnd.Next(0, 9999).ToString(),
                SerialNo = _rnd.Next(0, 9999).ToString(),
                ParentLineId = ""
            };
        }
        #endregion
    }
}
