/*
 * Persists one purchase order line in Realm. Enums and the selected quantity are stored as plain
 * int and decimal fields, and typed or computed wrappers read and write through to them.
 * OnPropertyChanged turns changes to the stored fields into notifications for the wrappers that
 * depend on them. Base-unit quantities are computed from a unit quantity and QtyPerUnitOfMeasure.
 * Questionnaire status updates are handed to a new DocumentLineHelper on each call.
 */
using System;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    public class PurchaseOrderLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        [Indexed]
        public string No { get; set; }
        /// <summary>
        /// DocType is a read-only cast; Realm persists only IntDocType, so any change goes through
        /// the int.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;
        public int IntDocType { get; set; }

        public string QuestionnaireCode { get; set; }
        public QuestionnaireStatus QuestionnaireStatus
        {
            // Once the object is invalid, for example deleted or its realm closed, this returns
            // Unknown instead of reading the stored int.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // An unchanged value skips both the write and the notification.
                if (QuestionnaireStatus == value) return;
                IntQuestionnaireStatus = (int)value;
                OnPropertyChanged(nameof(QuestionnaireStatus));
            }
        }
        public int IntQuestionnaireStatus { get; set; }

        public int LineNo { get; set; }

        public string LocationCode { get; set; }
        [Indexed]
        public string BinCode { get; set; }
        public string SelectedBinCode { get; set; }

        [Indexed]
        public string ItemNo { get; set; }
        public string VariantCode { get; set; } = "";
        public decimal Quantity { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public string BaseUnitOfMeasureCode { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }
        public decimal MaxQuantity { get; set; }

        public string Description { get; set; }
        public string ExtraInfo { get; set; }

        public int Sorting { get; set; }

        public decimal QtyOutstanding { get; set; }
        public decimal QtyOutstandingBase
        {
            // Example: QtyOutstanding 2 at QtyPerUnitOfMeasure 12 gives 24, rounded to five
            // decimal places.
            get => Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5);
            set
            {
                // Nothing is stored here. The setter only raises a notification when the given
                // value differs from the computed one.
                if (decimal.Equals(QtyOutstandingBase, value)) return;
                OnPropertyChanged(nameof(QtyOutstandingBase));
            }
        }
        public decimal SelectedQuantity
        {
            // This is an alias of QtyToReceive, so reads and writes both go to that persisted
            // field.
            get => QtyToReceive;
            set
            {
                if (decimal.Equals(SelectedQuantity, value)) return;
                QtyToReceive = value;
                // The base quantity is computed from SelectedQuantity, so both notifications are
                // raised.
                OnPropertyChanged(nameof(SelectedQuantityBase));
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }
        public decimal SelectedQuantityBase
        {
            // Example: 3 selected at 0.5 per unit gives 1.5.
            get => Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5);
            set
            {
                if (decimal.Equals(SelectedQuantityBase, value)) return;
                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }
        public bool UsingBaseUnitOfMeasure { get; set; }
        public decimal QtyToReceive { get; set; }
        public decimal QtyReceived { get; set; }

        public bool Modified { get; set; }

        public string LotNo { get; set; } = "";
        public bool LockedLotNo { get; set; }
        public string SerialNo { get; set; } = "";
        public bool LockedSerialNo { get; set; }
        public bool Completed { get; set; }

        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; }

        [Indexed]
        public string ParentLineId { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }
        
        public DateTimeOffset? ExpirationDate { get; set; }

        public string ActionType { get; set; }
        public bool IsContainer { get; set; }
        public bool HasContents { get; set; }
        public bool IncludedInContainer { get; set; }
        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// A subline is marked by a non-null ParentLineId. IsValid is checked first, so an invalid
        /// object reports false without reading its fields.
        /// </summary>
        public bool IsSubline => IsValid && ParentLineId != null;
        public bool HasTracking => IsValid && (!string.IsNullOrWhiteSpace(SerialNo) || !string.IsNullOrWhiteSpace(LotNo));
        /// <summary>
        /// A line can be deleted when it is a container with no contents, or when it is any
        /// subline.
        /// </summary>
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;

        protected override void OnPropertyChanged(string propertyName)
        {
            // Changes to persisted fields are also announced under the names of the wrappers
            // computed from them. StatusColor is raised by name only, because it has no member in
            // this class.
            switch (propertyName)
            {
                case nameof(IntQuestionnaireStatus):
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
            // The base call runs after the switch, so the changed property itself is still
            // notified.
            base.OnPropertyChanged(propertyName);
        }

        DocumentLineHelper<PurchaseOrderHeader, PurchaseOrderLine> GetLineHelper()
        {
            return new DocumentLineHelper<PurchaseOrderHeader, PurchaseOrderLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            // A new helper is created on each call, so no helper state carries over between
            // updates.
            var helper = GetLineHelper();
            // The flag only chooses which helper method gets this line:
            // UpdateUnknownQuestionnaireStatus or UpdateQuestionnaireStatus.
            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }
    }
}
