/*
 * Represents a shipment document line stored in Realm, holding quantities, bin, tracking and
 * questionnaire data, with UI-facing properties layered over the stored values. Enum values are
 * stored as ints and exposed through cast properties. SelectedBinCode and SelectedQuantity write
 * through to BinCode and QtyToShip. The OnPropertyChanged override passes change notifications
 * from stored fields on to the computed properties that depend on them. Questionnaire status
 * updates are handed to a new DocumentLineHelper on each call.
 */
using Newtonsoft.Json;

using Realms;

using System.ComponentModel;
using System;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    [Preserve(AllMembers = true)]
    public class ShipmentLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
        #region Realm properties

        [PrimaryKey, Preserve]
        public string Id { get; set; }

        [Indexed, Preserve]
        public string No { get; set; }

        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        [Preserve]
        public int IntDocType { get; set; }

        [Preserve]
        public string QuestionnaireCode { get; set; }

        public QuestionnaireStatus QuestionnaireStatus
        {
            // When IsValid is false, for example after the managed object has been deleted,
            // Unknown is returned and the stored int is never read.
            get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
            set
            {
                // The comparison goes through the getter, so on an invalid object assigning
                // Unknown changes nothing.
                if (QuestionnaireStatus == value)
                    return;

                IntQuestionnaireStatus = (int)value;
                RaisePropertyChanged(nameof(QuestionnaireStatus));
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

        [Indexed, Preserve]
        public string BinCode { get; set; }
        /// <summary>
        /// Not persisted; it is an alias for BinCode. The ordinal comparison means a change in
        /// letter case alone still counts as a change and raises a notification.
        /// </summary>
        public string SelectedBinCode
        {
            get => BinCode;
            set
            {
                if (string.Equals(SelectedBinCode, value, StringComparison.Ordinal))
                    return;

                BinCode = value;
                OnPropertyChanged(nameof(SelectedBinCode));
            }
        }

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

        public decimal QtyOutstandingBase
        {
            // Converts the outstanding quantity to the base unit and rounds it to five decimals.
            // For example, 3 outstanding at 12 per unit gives 36.
            get => Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5);
            // Nothing is stored here, so assigning this property never changes the quantities. It
            // only raises a notification when the value differs from the computed one.
            set
            {
                if (decimal.Equals(QtyOutstandingBase, value))
                    return;
                OnPropertyChanged(nameof(QtyOutstandingBase));
            }
        }

        public decimal SelectedQuantity
        {
            get => QtyToShip;
            set
            {
                if (decimal.Equals(SelectedQuantity, value))
                    return;
                // QtyToShip is the stored value. The base-unit figure is notified before
                // SelectedQuantity so that bindings to either one refresh.
                QtyToShip = value;
                OnPropertyChanged(nameof(SelectedQuantityBase));
                OnPropertyChanged(nameof(SelectedQuantity));
            }
        }

        public decimal SelectedQuantityBase
        {
            // Math.Round uses round-half-to-even by default. For example, 2.5 × 0.33333 =
            // 0.833325, which rounds to 0.83332, not 0.83333.
            get => Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5);
            set
            {
                // Like QtyOutstandingBase, this setter stores nothing and only raises a
                // notification.
                if (decimal.Equals(SelectedQuantityBase, value))
                    return;
                OnPropertyChanged(nameof(SelectedQuantityBase));
            }
        }

        [Preserve]
        public bool UsingBaseUnitOfMeasure { get; set; }

        [Preserve]
        public decimal QtyToShip { get; set; }

        [Preserve]
        public decimal QtyPicked { get; set; } = 0;

        [Preserve]
        public decimal QtyShipped { get; set; } = 0;

        [Preserve]
        public bool Modified { get; set; }

        [Preserve]
        public string LotNo { get; set; } = "";

        [Preserve]
        public bool LockedLotNo { get; set; } = false;

        [Preserve]
        public string SerialNo { get; set; } = "";

        [Preserve]
        public bool LockedSerialNo { get; set; } = false;

        [Preserve]
        public bool Completed { get; set; }

        [Preserve]
        public string SyncId { get; set; }

        [Preserve]
        public int ServerEntryNo { get; set; }

        [Preserve]
        public string ParentLineId { get; set; }

        [Preserve]
        public int SublineNo { get; set; } = 0;

        [Preserve]
        public DateTimeOffset? ExpirationDate { get; set; }

        [Preserve]
        public bool HasSublines { get; set; } = false;

        [Preserve]
        public string ActionType { get; set; } = null;

        [Preserve]
        public bool IsContainer { get; set; } = false;

        [Preserve]
        public bool HasContents { get; set; } = false;

        [Preserve]
        public bool IncludedInContainer { get; set; } = false;

        [Preserve]
        public string SelectedLicensePlateId { get; set; } = "";

        #endregion Realm properties


        #region Calculated properties

        /// <summary>
        /// A line is a subline exactly when ParentLineId is non-null. An invalid object never
        /// counts as a subline.
        /// </summary>
        public bool IsSubline => IsValid && ParentLineId != null;

        /// <summary>
        /// A line has tracking if either its serial number or its lot number has non-whitespace
        /// text. The defaults of "" give false.
        /// </summary>
        public bool HasTracking => IsValid && (!string.IsNullOrWhiteSpace(SerialNo) || !string.IsNullOrWhiteSpace(LotNo));
        /// <summary>
        /// Only sublines, or containers that have no contents, may be deleted. A plain line with no
        /// parent is never deletable.
        /// </summary>
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;
        #endregion Calculated properties


        #region Events

        /// <summary>
        /// Raises the dependent computed properties before the base call raises the original name.
        /// StatusColor is raised by a string name because no property of that name is declared
        /// here.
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
                    // Any change to QtyToShip can change the displayed status, so StatusColor is
                    // refreshed alongside SelectedQuantity.
                    RaisePropertyChanged("StatusColor");
                    break;
                case nameof(HasContents):
                    // CanBeDeleted depends on HasContents, so listeners must re-read it when the
                    // contents flag changes.
                    RaisePropertyChanged(nameof(CanBeDeleted));
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        #endregion Events


        #region Helper methods

        /// <summary>
        /// A new helper is created on every call, so no helper state carries over between updates.
        /// </summary>
        private DocumentLineHelper<ShipmentHeader, ShipmentLine> GetLineHelper()
            => new DocumentLineHelper<ShipmentHeader, ShipmentLine>();

        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
            var helper = GetLineHelper();

            // The flag only chooses which helper method runs. Both methods receive this line.
            if (onlyIfUnknown)
                helper.UpdateUnknownQuestionnaireStatus(this);
            else
                helper.UpdateQuestionnaireStatus(this);
        }

        #endregion Helper methods
    }
}
