/*
 * A Realm-persisted line of a sales-return document that holds the item, bin, unit of measure,
 * quantities, lot and serial tracking, subline and container flags, and sync identifiers. Enums
 * are stored as int fields and exposed through typed wrapper properties. Several [Ignored]
 * properties are computed from stored fields, such as base-unit quantities and deletability. The
 * OnPropertyChanged override turns changes to stored fields into notifications for the properties
 * computed from them, so bound views refresh. Questionnaire status updates are handed to a
 * DocumentLineHelper created for each call.
 */
using System;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    [Preserve(AllMembers = true, Conditional = false)]
    public class SalesReturnLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
        [PrimaryKey, Preserve(AllMembers = true, Conditional = false)]
        public string Id { get; set; }

        [Indexed, Preserve(AllMembers = true, Conditional = false)]
        public string No { get; set; }

        /// <summary>
        /// A plain cast of the stored int, so a number with no matching enum member passes through
        /// unchanged rather than failing.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        [Preserve(AllMembers = true, Conditional = false)]
        public int IntDocType { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string QuestionnaireCode { get; set; }

        [Ignored]
        public QuestionnaireStatus QuestionnaireStatus
        {
            // Returns Unknown when IsValid is false, for example after the object has been removed
            // from its Realm, so bindings never read a field of an invalid object.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // Assigning the current value again does nothing and raises no notification. On a
                // managed object the write below needs an open Realm write transaction.
                if (QuestionnaireStatus == value)
                    return;

                IntQuestionnaireStatus = (int)value;
                OnPropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        [Preserve(AllMembers = true, Conditional = false)]
        public int IntQuestionnaireStatus { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public int LineNo { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string LocationCode { get; set; }

        [Indexed, Preserve(AllMembers = true, Conditional = false)]
        public string BinCode { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string SelectedBinCode { get; set; }

        [Indexed, Preserve(AllMembers = true, Conditional = false)]
        public string ItemNo { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string VariantCode { get; set; } = "";

        [Preserve(AllMembers = true, Conditional = false)]
        public decimal Quantity { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string UnitOfMeasureCode { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string BaseUnitOfMeasureCode { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public decimal QtyPerUnitOfMeasure { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public decimal MaxQuantity { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string Description { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string ExtraInfo { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public int Sorting { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public decimal QtyOutstanding { get; set; }

        [Ignored]
        public decimal QtyOutstandingBase
        {
            // Converts the outstanding quantity into base units and rounds to 5 decimals. For
            // example, 3 outstanding at 12 per unit gives 36, and 2.5 at 0.333333 gives 0.8333325,
            // which rounds to 0.83333.
            get => Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5);
            set
            {
                // The assigned value is not stored. The getter is still derived from
                // QtyOutstanding and QtyPerUnitOfMeasure, and the setter only raises a
                // notification when the value differs.
                if (decimal.Equals(QtyOutstandingBase, value))
                    return;
                OnPropertyChanged(nameof(QtyOutstandingBase));
            }
        }

        [Ignored]
        public decimal SelectedQuantity
        {
            // SelectedQuantity reads and writes QtyToReceive, so both names refer to one persisted
            // value.
            get => QtyToReceive;
            set
            {
                if (decimal.Equals(SelectedQuantity, value))
                    return;
                QtyToReceive = value;

                // The base-unit figure depends on this value, so it is notified as well, and
                // before SelectedQuantity itself.
                OnPropertyChanged(nameof(SelectedQuantityBase));
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }

        [Ignored]
        public decimal SelectedQuantityBase
        {
            // Same conversion as QtyOutstandingBase: 4 selected at 6 per unit gives 24.
            get => Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5);
            set
            {
                // As with QtyOutstandingBase, nothing is stored, and only a differing value raises
                // a notification.
                if (decimal.Equals(SelectedQuantityBase, value))
                    return;
                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }

        [Preserve(AllMembers = true, Conditional = false)]
        public bool UsingBaseUnitOfMeasure { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public decimal QtyToReceive { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public decimal QtyReceived { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public bool Modified { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string LotNo { get; set; } = "";

        [Preserve(AllMembers = true, Conditional = false)]
        public bool LockedLotNo { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string SerialNo { get; set; } = "";

        [Preserve(AllMembers = true, Conditional = false)]
        public bool LockedSerialNo { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public bool Completed { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string SyncId { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public int ServerEntryNo { get; set; }

        [Indexed, Preserve(AllMembers = true, Conditional = false)]
        public string ParentLineId { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public int SublineNo { get; set; }

        /// <summary>
        /// Any non-null ParentLineId counts, including an empty string. An invalid object is never
        /// reported as a subline.
        /// </summary>
        [Ignored]
        public bool IsSubline => IsValid && ParentLineId != null;

        [Preserve(AllMembers = true, Conditional = false)]
        public DateTimeOffset? ExpirationDate { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public bool HasSublines { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string ActionType { get; set; }

        [Ignored]
        public bool HasTracking
        {
            get
            {
                // Whitespace-only lot or serial numbers count as untracked. Both fields default to
                // "", so a new line has no tracking.
                return IsValid && (
                           !string.IsNullOrWhiteSpace(SerialNo) ||
                           !string.IsNullOrWhiteSpace(LotNo));
            }
        }

        [Preserve(AllMembers = true, Conditional = false)]
        public bool IsContainer { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public bool HasContents { get; set; }

        /// <summary>
        /// A line may be deleted if it is an empty container or if it is any subline. The
        /// HasContents case of OnPropertyChanged re-raises this property so the UI updates when
        /// contents change.
        /// </summary>
        [Ignored]
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;

        [Preserve(AllMembers = true, Conditional = false)]
        public bool IncludedInContainer { get; set; }

        [Preserve(AllMembers = true, Conditional = false)]
        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// A new helper is created on every call, so no helper state is kept between calls.
        /// </summary>
        private DocumentLineHelper<SalesReturnHeader, SalesReturnLine> GetLineHelper()
        {
            return new DocumentLineHelper<SalesReturnHeader, SalesReturnLine>();
        }

        /// <summary>
        /// When onlyIfUnknown is true, the helper's unknown-only update is used and the full update
        /// is skipped.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var lineHelper = GetLineHelper();

            if (onlyIfUnknown)
            {
                lineHelper.UpdateUnknownQuestionnaireStatus(this);
                return;
            }

            lineHelper.UpdateQuestionnaireStatus(this);
        }

        /// <summary>
        /// Maps changes to stored fields onto the computed properties that depend on them, so
        /// bindings on those properties refresh too.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(IntQuestionnaireStatus):
                    RaisePropertyChanged(nameof(QuestionnaireStatus));
                    break;
                case nameof(QtyToReceive):
                    RaisePropertyChanged(nameof(SelectedQuantity));
                    // StatusColor is raised by name as a string because it is not a member of this
                    // class.
                    RaisePropertyChanged("StatusColor");
                    break;
                case nameof(HasContents):
                    RaisePropertyChanged(nameof(CanBeDeleted));
                    break;
            }

            // The base call comes after the dependent notifications, so every change still raises
            // its own property name.
            base.OnPropertyChanged(propertyName);
        }
    }
}
