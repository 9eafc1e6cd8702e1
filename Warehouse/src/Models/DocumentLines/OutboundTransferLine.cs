/*
 * Holds one outbound transfer document line as a Realm object: auto-properties with setters are
 * persisted, while getter-only and computed properties derive enum views and base-unit quantities
 * from them. Computed setters and the OnPropertyChanged override raise notifications for dependent
 * properties so bound views refresh when a backing field changes. Questionnaire status updates go
 * through a DocumentLineHelper created on each call.
 */
using System;
using Warehouse.Helpers;
using Warehouse.Models;
using Realms;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    public class OutboundTransferLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
        #region Realm Properties
        /// <summary>
        /// Primary key, so no two lines in the same realm can share an Id.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; }

        [Indexed]
        public string No { get; set; }

        // Realm support for enums is not complete yet, so we have to work around it by using ints          
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;
        /// <summary>
        /// DocType casts this value without range checks, so an int outside WarehouseDocType gives
        /// an unnamed enum value.
        /// </summary>
        public int IntDocType { get; set; }

        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            // IsValid is false once the object is deleted or its realm is closed; the getter then
            // returns Unknown instead of touching the backing field.
            get { return IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown; }
            set
            {
                // An unchanged value returns early, so nothing is written and no event is raised;
                // a real change to a managed object needs an open write transaction.
                if (QuestionnaireStatus == value)
                    return;

                IntQuestionnaireStatus = (int)value;
                OnPropertyChanged(nameof(QuestionnaireStatus));
            }
        }

        public int IntQuestionnaireStatus { get; set; }
        public int LineNo { get; set; }
        public string LocationCode { get; set; }

        [Indexed] public string BinCode { get; set; }
        public string SelectedBinCode { get; set; }

        [Indexed]
        public string ItemNo { get; set; }
        /// <summary>
        /// New lines start with an empty string rather than null until these fields are assigned.
        /// </summary>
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
            // The base quantity is the outstanding quantity times the unit factor, rounded to 5
            // decimals; for example, 1.333333 × 0.75 = 0.99999975, which becomes 1.00000.
            get { return Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5); }
            set
            {
                // The setter stores nothing; when the value differs from the computed one, it only
                // raises a change notification.
                if (decimal.Equals(QtyOutstandingBase, value)) return;

                OnPropertyChanged(nameof(QtyOutstandingBase));
            }
        }
        public decimal SelectedQuantity
        {
            // SelectedQuantity has no storage of its own and reads and writes the persisted
            // QtyToShip.
            get { return QtyToShip; }
            set
            {
                if (decimal.Equals(SelectedQuantity, value)) return;
                QtyToShip = value;

                // SelectedQuantityBase is derived from SelectedQuantity, so both names are
                // notified after the write.
                OnPropertyChanged(nameof(SelectedQuantityBase));
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }
        public decimal SelectedQuantityBase
        {
            // For example, SelectedQuantity 2.5 with QtyPerUnitOfMeasure 4 gives 10.00000.
            get { return Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5); }
            set
            {
                if (decimal.Equals(SelectedQuantityBase, value)) return;
                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }
        public bool UsingBaseUnitOfMeasure { get; set; }
        public decimal QtyToShip { get; set; }
        public decimal QtyShipped { get; set; }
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

        public DateTimeOffset? ExpirationDate { get; set; }

        public bool HasSublines { get; set; }

        public string ActionType { get; set; }

        // Warehouse specialized fields
        public bool IsContainer { get; set; } // Whether the line contains a container
        public bool HasContents { get; set; } // Whether the line contains any contents (is an actual document line)
        public bool IncludedInContainer { get; set; } // Whether the line is included in a container (and will be shipped too)
        public string SelectedLicensePlateId { get; set; } = "";  // Container license plate
        #endregion

        #region Additional Properties
        /// <summary>
        /// A line is a subline when it has a ParentLineId; deleted objects report false.
        /// </summary>
        public bool IsSubline => IsValid && ParentLineId != null;

        public bool HasTracking => IsValid && (!string.IsNullOrWhiteSpace(SerialNo) || !string.IsNullOrWhiteSpace(LotNo));

        /// <summary>
        /// Only containers without contents, or sublines, can be deleted.
        /// </summary>
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;
        #endregion

        #region Methods
        /// <summary>
        /// Realm reports changes under backing-field names; this maps those names to the computed
        /// properties that depend on them, including "StatusColor" by string.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(IntQuestionnaireStatus):
                    RaisePropertyChanged(nameof(QuestionnaireStatus));
                    break;
                case nameof(QtyToShip):
                    RaisePropertyChanged(nameof(SelectedQuantity));
                    RaisePropertyChanged("StatusColor");
                    break;
                case nameof(HasContents):
                    RaisePropertyChanged(nameof(CanBeDeleted));
                    break;
            }

            // The original property name is still raised after the dependent ones.
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A fresh helper is built for every call, and this class keeps no reference to it.
        /// </summary>
        private DocumentLineHelper<DocumentHeaders.OutboundTransferHeader, OutboundTransferLine> GetLineHelper()
        {
            return new DocumentLineHelper<DocumentHeaders.OutboundTransferHeader, OutboundTransferLine>();
        }

        /// <summary>
        /// onlyIfUnknown chooses UpdateUnknownQuestionnaireStatus over UpdateQuestionnaireStatus,
        /// and this line is passed to the chosen method.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetLineHelper();
            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }
        #endregion
    }
}
