/*
 * Represents one line of a warehouse movement document as a Realm object, with item, bin and unit
 * data, tracking numbers, sync flags and links to a parent line. The quantity to handle is stored
 * twice, in the line's unit and in the base unit, through private persisted backing properties.
 * The public setters keep the two amounts in step using QtyPerUnitOfMeasure, and snap to the
 * outstanding amounts when the full outstanding quantity is chosen. OnPropertyChanged maps
 * notifications for the stored names onto the computed names, so bindings on the wrappers refresh.
 * Questionnaire status work is handed to a DocumentLineHelper created on each call.
 */
using Realms;
using System;
using System.ComponentModel;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    [Preserve(AllMembers = true)]
    public class MovementLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
        [Preserve, PrimaryKey]
        public string Id { get; set; }
        [Preserve, Indexed]
        public string No { get; set; }

        #region Line info

        /// <summary>
        /// Only IntDocType is stored; this enum view is read-only and cast again on every access.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;
        [Preserve]
        public int IntDocType { get; set; }

        [Preserve]
        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            get
            {
                // An invalid object, such as one deleted from its Realm, would throw on property
                // access, so Unknown is returned instead.
                return IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            }
            set
            {
                // Returning early skips both the write and the notification when the status is
                // unchanged.
                if (QuestionnaireStatus == value)
                    return;
                IntQuestionnaireStatus = (int)value;
                OnPropertyChanged(nameof(QuestionnaireStatus));
            }
        }
        [Preserve]
        public int IntQuestionnaireStatus { get; set; }

        [Preserve]
        public int LineNo { get; set; }
        [Preserve]
        public string SourceNo { get; set; }
        [Preserve]
        public string LocationCode { get; set; }
        [Preserve, Indexed]
        public string BinCode { get; set; }

        [Preserve]
        public string SelectedBinCode { get; set; }

        [Preserve]
        public string ZoneCode { get; set; }
        [Preserve]
        public string ShelfNo { get; set; }
        [Preserve, Indexed]
        public string ItemNo { get; set; }
        [Preserve]
        public string VariantCode { get; set; } = "";
        [Preserve]
        public decimal Quantity { get; set; }
        [Preserve]
        public string UnitOfMeasureCode { get; set; }
        [Preserve]
        public string BaseUnitOfMeasureCode { get; set; }
        [Preserve]
        public decimal QtyPerUnitOfMeasure { get; set; }
        [Preserve]
        public decimal MaxQuantity { get; set; }
        [Preserve]
        public string Description { get; set; }
        [Preserve]
        public string ExtraInfo { get; set; }
        [Preserve]
        public int Sorting { get; set; }
        [Preserve]
        public decimal QtyOutstanding { get; set; }
        [Preserve]
        public decimal QtyOutstandingBase { get; set; }
        [Preserve]
        public bool UsingBaseUnitOfMeasure { get; set; }

        /// <summary>
        /// This is an alias for QtyToHandle, so setting it also runs that setter's base-unit
        /// conversion.
        /// </summary>
        public decimal SelectedQuantity
        {
            get
            {
                return QtyToHandle;
            }
            set
            {
                if (Decimal.Equals(SelectedQuantity, value))
                    return;
                QtyToHandle = value;
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }
        public decimal SelectedQuantityBase
        {
            get
            {
                return QtyToHandleBase;
            }
            set
            {
                if (Decimal.Equals(SelectedQuantityBase, value))
                    return;
                QtyToHandleBase = value;
                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }

        /// <summary>
        /// This holds the stored line-unit amount, while QtyToHandle wraps it with the conversion
        /// logic.
        /// </summary>
        [Preserve]
        private decimal QtyToHandle_ { get; set; }

        public decimal QtyToHandle
        {
            get
            {
                return QtyToHandle_;
            }
            set
            {
                if (Decimal.Equals(QtyToHandle, value))
                    return;
                QtyToHandle_ = value;

                // update base or the other quantity if applicable
                if (QtyToHandle_ == QtyOutstanding && QtyOutstandingBase != 0)
                {
                    // When exactly the outstanding amount is chosen, the stored base outstanding
                    // is copied instead of being multiplied, so rounding cannot drift. A zero base
                    // outstanding falls through to the conversion below.
                    QtyToHandleBase_ = QtyOutstandingBase;
                }
                else if (Math.Round(QtyToHandleBase_ / QtyPerUnitOfMeasure, 5) != value)
                {
                    // Base is recalculated only if the current base, converted back and rounded to
                    // 5 places, differs from the new value. For example, with 12 per unit, a value
                    // of 2 gives 24, and an existing base of 24 is left alone. QtyPerUnitOfMeasure
                    // must be non-zero, because decimal division by zero throws.
                    QtyToHandleBase_ = value * QtyPerUnitOfMeasure;
                }

                // Only the line-unit names are raised here. Base-unit names reach listeners
                // through the QtyToHandleBase_ case in OnPropertyChanged.
                OnPropertyChanged(nameof(SelectedQuantity));
                OnPropertyChanged(nameof(QtyToHandle));
            }
        }

        [Preserve]
        private decimal QtyToHandleBase_ { get; set; }

        public decimal QtyToHandleBase
        {
            get
            {
                return QtyToHandleBase_;
            }
            set
            {
                if (Decimal.Equals(QtyToHandleBase, value))
                    return;
                QtyToHandleBase_ = value;

                // update base or the other quantity if applicable
                if (QtyToHandleBase_ == QtyOutstandingBase && QtyOutstanding != 0)
                {
                    // This mirrors the QtyToHandle setter: a base amount equal to the outstanding
                    // base takes QtyOutstanding exactly.
                    QtyToHandle_ = QtyOutstanding;
                }
                else if (QtyToHandle_ * QtyPerUnitOfMeasure != value)
                {
                    // The check above compares the product without rounding. So with 3 per unit
                    // and a base of 10, 3.33333 × 3 = 9.99999 differs, and the quantity is set to
                    // 3.33333.
                    QtyToHandle_ = (Math.Round(value / QtyPerUnitOfMeasure, 5));
                }

                OnPropertyChanged(nameof(SelectedQuantityBase));
                OnPropertyChanged(nameof(QtyToHandleBase));
            }
        }
        [Preserve]
        public string LotNo { get; set; } = "";
        [Preserve]
        public bool LockedLotNo { get; set; }
        [Preserve]
        public string SerialNo { get; set; } = "";
        [Preserve]
        public bool LockedSerialNo { get; set; }
        [Preserve]
        public string ActionType { get; set; }

        #endregion

        #region For Sync

        [Preserve]
        public bool Modified { get; set; }
        [Preserve]
        public string SyncId { get; set; }
        [Preserve]
        public bool Completed { get; set; }
        [Preserve]
        public int ServerEntryNo { get; set; }

        #endregion

        /// <summary>
        /// A non-null value is what makes IsSubline true.
        /// </summary>
        [Preserve]
        public string ParentLineId { get; set; }
        [Preserve]
        public int SublineNo { get; set; }
        [Preserve]
        public DateTimeOffset? ExpirationDate { get; set; }

        [Preserve]
        public bool HasSublines { get; set; } = false;
        [Preserve]
        public bool IsContainer { get; set; } = false;
        [Preserve]
        public bool HasContents { get; set; } = false;
        [Preserve]
        public bool IncludedInContainer { get; set; } = false;

        [Preserve]
        public string SelectedLicensePlateId { get; set; } = "";

        public bool IsSubline => IsValid && ParentLineId != null;
        /// <summary>
        /// This is true when either the lot or the serial number holds non-whitespace text, and
        /// only while the object is valid.
        /// </summary>
        public bool HasTracking => IsValid && (!String.IsNullOrWhiteSpace(SerialNo) || !String.IsNullOrWhiteSpace(LotNo));
        /// <summary>
        /// An empty container or any subline can be deleted. Changes to HasContents re-raise this
        /// through OnPropertyChanged.
        /// </summary>
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;

        /// <summary>
        /// Notifications for stored or backing names are translated into the computed or wrapper
        /// names that bindings observe. StatusColor is raised by its literal name.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(IntQuestionnaireStatus):
                    RaisePropertyChanged(nameof(QuestionnaireStatus));
                    break;
                case nameof(QtyToHandle_):
                    RaisePropertyChanged(nameof(SelectedQuantity));
                    RaisePropertyChanged("StatusColor");
                    RaisePropertyChanged(nameof(QtyToHandle));
                    break;
                case nameof(QtyToHandleBase_):
                    RaisePropertyChanged(nameof(SelectedQuantityBase));
                    RaisePropertyChanged("StatusColor");
                    RaisePropertyChanged(nameof(QtyToHandleBase));
                    break;
                case nameof(HasContents):
                    RaisePropertyChanged(nameof(CanBeDeleted));
                    break;
            }
            // The incoming name is always passed on as well, after any mapped names.
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A fresh helper is created on each call, so no helper state carries over between calls.
        /// </summary>
        private DocumentLineHelper<MovementHeader, MovementLine> GetLineHelper()
        {
            return new DocumentLineHelper<MovementHeader, MovementLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetLineHelper();
            // With onlyIfUnknown set, only the helper's unknown-status update runs, and the full
            // update is skipped.
            if (onlyIfUnknown)
            {
                helper.UpdateUnknownQuestionnaireStatus(this);
                return;
            }
            helper.UpdateQuestionnaireStatus(this);
        }
    }
}
