/*
 * PickLine is one line of a pick document stored with Realm, holding item, bin, unit-of-measure
 * and tracking data plus the quantity to handle, kept in both the line's unit and the base unit.
 * Enum values are stored as ints and read through typed wrapper properties. Each of the two
 * quantity setters recomputes the other value by writing its private stored property directly, so
 * the paired public setter is not re-entered. OnPropertyChanged turns changes to stored properties
 * into notifications for the public names that bindings use. Questionnaire status updates are
 * passed to a DocumentLineHelper built for each call.
 */
using Realms;
using System;
using Warehouse.Models.Questionnaires;
using Xamarin.Forms;

namespace Warehouse.Models.DocumentLines
{
    public class PickLine : RealmObject, IDocumentLine, Services.Sync.ISyncLocalModel
    {
        [PrimaryKey, Preserve]
        public string Id { get; set; }

        [Indexed, Preserve]
        public string No { get; set; }

        /// <summary>
        /// The stored int is cast without a range check, so a value with no matching
        /// WarehouseDocType member gives an unnamed enum value.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        [Preserve]
        public int IntDocType { get; set; }

        [Preserve]
        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            // Once the object is no longer valid, reading returns Unknown instead of touching the
            // stored int.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // An unchanged value returns early, so no write is made and no notification is
                // raised.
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

        [Preserve]
        public bool HasSublines { get; set; }

        [Indexed, Preserve]
        public string BinCode { get; set; }

        [Preserve]
        public string SelectedBinCode { get; set; }

        [Preserve]
        public string ZoneCode { get; set; }

        [Preserve]
        public string ShelfNo { get; set; }

        [Indexed, Preserve]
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
        /// This is an alias, so a write runs QtyToHandle's setter and the base quantity is
        /// recomputed with it.
        /// </summary>
        public decimal SelectedQuantity
        {
            get => QtyToHandle;
            set
            {
                if (decimal.Equals(SelectedQuantity, value))
                    return;

                QtyToHandle = value;
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }

        /// <summary>
        /// This is an alias for QtyToHandleBase, so a write recomputes QtyToHandle as well.
        /// </summary>
        public decimal SelectedQuantityBase
        {
            get => QtyToHandleBase;
            set
            {
                if (decimal.Equals(SelectedQuantityBase, value))
                    return;

                QtyToHandleBase = value;
                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }

        /// <summary>
        /// This stored value sits behind QtyToHandle, whose setter also writes QtyToHandleBase_
        /// directly to keep the pair consistent.
        /// </summary>
        [Preserve]
        private decimal QtyToHandle_ { get; set; }

        public decimal QtyToHandle
        {
            get => QtyToHandle_;
            set
            {
                if (decimal.Equals(QtyToHandle, value))
                    return;

                QtyToHandle_ = value;

                // calculate / round using base unit of meaure
                if(QtyToHandle_ == QtyOutstanding && QtyOutstandingBase != 0) // when on the max qty, and current line has base uom, then qty base should equal qty base outstanding
                {
                    QtyToHandleBase_ = QtyOutstandingBase;
                }
                else if (Math.Round(QtyToHandleBase_ / QtyPerUnitOfMeasure, 5) != value) // when manually changed we do reverse calculating (QtyToHandle_ wont be saved so no loop)
                {
                    QtyToHandleBase_ = value * QtyPerUnitOfMeasure;
                }

                // Both public names are raised, since either one may be bound in the UI.
                OnPropertyChanged(nameof(SelectedQuantity));
                OnPropertyChanged(nameof(QtyToHandle));
            }
        }

        [Preserve]
        private decimal QtyToHandleBase_ { get; set; }

        public decimal QtyToHandleBase
        {
            get => QtyToHandleBase_;
            set
            {
                if (decimal.Equals(QtyToHandleBase, value))
                    return;

                QtyToHandleBase_ = value;

                // calculate / round using base unit of meaure
                if (QtyToHandleBase_ == QtyOutstandingBase && QtyOutstanding != 0) // when on the max qty, and workdate has normal uom, then qty normal uom should equal qty normal uom outstanding
                {
                    QtyToHandle_ = QtyOutstanding;
                }
                else if (QtyToHandle_ * QtyPerUnitOfMeasure != value) // when manually changed we do reverse calculating (QtyToHandleBase_ wont be saved so no loop)
                {
                    QtyToHandle_ = Math.Round(value / QtyPerUnitOfMeasure, 5);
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

        [Preserve]
        public bool Modified { get; set; }

        [Preserve]
        public string SyncId { get; set; }

        [Preserve]
        public bool Completed { get; set; }

        [Indexed, Preserve]
        public string ParentLineId { get; set; }

        [Preserve]
        public int ServerEntryNo { get; set; }

        [Preserve]
        public int SublineNo { get; set; }

        [Preserve]
        public DateTimeOffset? ExpirationDate { get; set; }

        [Preserve]
        public bool IsContainer { get; set; }

        [Preserve]
        public bool HasContents { get; set; }

        [Preserve]
        public bool IncludedInContainer { get; set; }

        [Preserve]
        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// Any non-null ParentLineId, even an empty string, makes the line a subline.
        /// </summary>
        public bool IsSubline => ParentLineId != null;

        /// <summary>
        /// IsValid is checked first, so a deleted or detached line reports no tracking rather than
        /// reading its fields.
        /// </summary>
        public bool HasTracking => IsValid && (!string.IsNullOrWhiteSpace(SerialNo) || !string.IsNullOrWhiteSpace(LotNo));

        /// <summary>
        /// A line can be deleted if it is a subline or an empty container.
        /// </summary>
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;

        /// <summary>
        /// Stored properties report changes under their own names, so this switch also raises the
        /// wrapper and dependent names. "StatusColor" is raised by string because no member of that
        /// name exists here. The base call still raises the original name afterwards.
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

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A new helper is created on every call, so no helper state is kept between updates.
        /// </summary>
        private Helpers.DocumentLineHelper<Models.DocumentHeaders.PickHeader, PickLine> GetLineHelper()
        {
            return new Helpers.DocumentLineHelper<Models.DocumentHeaders.PickHeader, PickLine>();
        }

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetLineHelper();
            // With onlyIfUnknown set, the helper's UpdateUnknownQuestionnaireStatus runs and the
            // full update is skipped.
            if (onlyIfUnknown)
            {
                helper.UpdateUnknownQuestionnaireStatus(this);
                return;
            }

            helper.UpdateQuestionnaireStatus(this);
        }
    }
}
