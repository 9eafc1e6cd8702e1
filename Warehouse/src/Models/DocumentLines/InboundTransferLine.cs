/*
 * A Realm-stored line of an inbound transfer document, holding the item, bin, unit of measure,
 * quantities, lot and serial tracking, container and subline links, and sync fields. Enum
 * properties are casts over stored int fields. Base-unit quantities are worked out by multiplying
 * by QtyPerUnitOfMeasure and rounding to five decimals. The OnPropertyChanged override passes
 * changes of stored fields on to the computed properties that depend on them. Questionnaire status
 * updates are handed to a new DocumentLineHelper.
 */
using Realms;
using System;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    [Realms.Preserve(AllMembers = true)]
    public class InboundTransferLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        [Indexed]
        public string No { get; set; }

        /// <summary>
        /// Only the int is stored, so changing the type means setting IntDocType.
        /// </summary>
        public WarehouseDocType DocType => (WarehouseDocType)IntDocType;

        public int IntDocType { get; set; }
        public string QuestionnaireCode { get; set; }

        /// <summary>
        /// Reads Unknown once the object is no longer valid, for example after it is removed from
        /// the realm. The setter writes the int only when the value differs, but it raises the
        /// notification every time.
        /// </summary>
        public QuestionnaireStatus QuestionnaireStatus { get => IsValid ? (QuestionnaireStatus)IntQuestionnaireStatus : QuestionnaireStatus.Unknown; set
            {
                if (QuestionnaireStatus != value)
                    IntQuestionnaireStatus = (int)value;

                OnPropertyChanged("QuestionnaireStatus");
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
        /// <summary>
        /// Derived value: with QtyOutstanding 3 and QtyPerUnitOfMeasure 12 it reads 36. The setter
        /// changes no stored field; a differing value only raises a notification.
        /// </summary>
        public decimal QtyOutstandingBase { get => Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5); set
            {
                if (Decimal.Equals( QtyOutstandingBase, value))
                    return;

                OnPropertyChanged("QtyOutstandingBase");
            }
        }

        /// <summary>
        /// This is another name for QtyToReceive. Setting an equal value does nothing; otherwise it
        /// notifies both the base form and the plain form.
        /// </summary>
        public decimal SelectedQuantity { get => QtyToReceive; set
            {
                if (decimal.Equals(SelectedQuantity, value))
                    return;

                QtyToReceive = value;

                OnPropertyChanged("SelectedQuantityBase");
                OnPropertyChanged("SelectedQuantity");
            }
        }
        /// <summary>
        /// With SelectedQuantity 2 and QtyPerUnitOfMeasure 0.333333 it reads 0.666666, rounded to
        /// 0.66667. Like QtyOutstandingBase, setting it stores nothing.
        /// </summary>
        public decimal SelectedQuantityBase { get => Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5); set
            {
                if (Decimal.Equals(SelectedQuantityBase, value))
                    return;

                OnPropertyChanged("SelectedQuantityBase");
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
        public DateTimeOffset? ExpirationDate { get; set; }
        public bool HasSublines { get; set; }
        public string ActionType { get; set; }
        /// <summary>
        /// A line counts as a subline only while it is valid and ParentLineId is non-null.
        /// </summary>
        public bool IsSubline => IsValid && ParentLineId != null;
        public bool IsContainer { get; set; }
        public bool HasContents { get; set; }
        public bool IncludedInContainer { get; set; }
        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// True when either SerialNo or LotNo holds non-whitespace text.
        /// </summary>
        public bool HasTracking => IsValid && (!String.IsNullOrWhiteSpace(SerialNo) || !String.IsNullOrWhiteSpace(LotNo));
        /// <summary>
        /// Deletion is allowed for an empty container or for any subline.
        /// </summary>
        public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;

        /// <summary>
        /// Changes to stored fields arrive here under their own names. Each case also raises the
        /// computed names built from that field, so bindings to those names refresh as well.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            switch (propertyName)
            {
                case "IntQuestionnaireStatus":
                    RaisePropertyChanged("QuestionnaireStatus");
                    break;
                case "QtyToReceive":
                    RaisePropertyChanged("SelectedQuantity");
                    RaisePropertyChanged("StatusColor");
                    break;
                case "HasContents":
                    RaisePropertyChanged("CanBeDeleted");
                    break;
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// A new helper is built on every call, so no helper state carries over between updates.
        /// </summary>
        DocumentLineHelper<InboundTransferHeader, InboundTransferLine> GetLineHelper()
        {
            return new DocumentLineHelper<InboundTransferHeader, InboundTransferLine>();
        }

        /// <summary>
        /// With onlyIfUnknown set, the helper's unknown-status update runs instead of the full
        /// status update.
        /// </summary>
        public void UpdateQuestionnaireStatus( bool onlyIfUnknown =false)
        {
            var lineHelper = GetLineHelper();

            if (onlyIfUnknown)
                lineHelper.UpdateUnknownQuestionnaireStatus(this);
            else
                lineHelper.UpdateQuestionnaireStatus(this);

        }
    }
}
