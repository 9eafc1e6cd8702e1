/*
 * Defines one line of a purchase return document as a Realm-persisted object that also takes part
 * in sync. Enum-valued properties are stored as plain ints because Realm persists the int fields,
 * and computed wrappers cast them back. Quantities entered by the user go into QtyToShip through
 * SelectedQuantity, and base-unit figures are derived by multiplying by QtyPerUnitOfMeasure. The
 * OnPropertyChanged override maps changes in stored fields to change notifications for the
 * computed properties bound to them. Questionnaire status is recalculated by a generic document
 * line helper.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using Realms;

using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.LicensePlates;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
    public class PurchaseReturnLine : RealmObject, IDocumentLine, ISyncLocalModel
    {
		[PrimaryKey]
		public string Id { get; set; }
		[Indexed]
		public string No { get; set; }
		
		/// <summary>
		/// Read-only cast of IntDocType; it has no setter, so the doc type changes only by writing
		/// IntDocType.
		/// </summary>
		public WarehouseDocType DocType
		{
			get => (WarehouseDocType) IntDocType;
		}

		public int IntDocType { get; set; }
		public string QuestionnaireCode { get; set; }
		/// <summary>
		/// Reads Unknown once the object is no longer valid in Realm, which avoids reading a
		/// deleted object's field.
		/// </summary>
		public QuestionnaireStatus QuestionnaireStatus {
			get => IsValid ? (QuestionnaireStatus) IntQuestionnaireStatus : QuestionnaireStatus.Unknown;
			set {
				if (QuestionnaireStatus != value) {
					IntQuestionnaireStatus = (int) value;
					OnPropertyChanged(nameof(QuestionnaireStatus));
				}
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
		/// Example: 3 outstanding at 12 per unit gives 36. The setter stores nothing and only
		/// raises a notification.
		/// </summary>
		public decimal QtyOutstandingBase {
			get => Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5);
			set {
				if (!Decimal.Equals(QtyOutstandingBase, value)) {
					OnPropertyChanged(nameof(QtyOutstandingBase));
				}
			}
		}
		/// <summary>
		/// Alias for QtyToShip, so the selected amount and the amount to ship are one stored value.
		/// </summary>
		public decimal SelectedQuantity {
			get => QtyToShip;
			set {
				if (!Decimal.Equals(SelectedQuantity, value)) {
					QtyToShip = value;
					OnPropertyChanged(nameof(SelectedQuantityBase));
					OnPropertyChanged(nameof(SelectedQuantity));
				}
			}
		}
		/// <summary>
		/// Rounded to 5 decimals, so 1 at 0.3333333 per unit gives 0.33333.
		/// </summary>
		public decimal SelectedQuantityBase {
			get => Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5);
			set {
				if (!Decimal.Equals(SelectedQuantityBase, value)) {
					OnPropertyChanged(nameof(SelectedQuantityBase));
				}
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
		
		public bool IsContainer { get; set; }
		public bool HasContents { get; set; }
		public bool IncludedInContainer { get; set; }
		public string SelectedLicensePlateId { get; set; } = "";

		/// <summary>
		/// Lines whose ParentLineId is null are top-level lines.
		/// </summary>
		public bool IsSubline => IsValid && ParentLineId != null;
		public bool HasTracking => IsValid && (!String.IsNullOrWhiteSpace(SerialNo) || !String.IsNullOrWhiteSpace(LotNo));
		
		/// <summary>
		/// A container is deletable only while it has no contents; any subline is deletable.
		/// </summary>
		public bool CanBeDeleted => (IsContainer && !HasContents) || IsSubline;

		/// <summary>
		/// Stored-field names are translated into their computed counterparts before the base
		/// notification, so bindings on the derived properties refresh.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
        {
	        switch (propertyName) {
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

	        base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Creates a fresh helper on each call, so no helper state is kept between calls.
        /// </summary>
        private DocumentLineHelper<PurchaseReturnHeader, PurchaseReturnLine> GetLineHelper() => new DocumentLineHelper<PurchaseReturnHeader, PurchaseReturnLine>();

        /// <summary>
        /// With onlyIfUnknown set, the helper's unknown-only update is used instead of the full
        /// recalculation.
        /// </summary>
        public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
        {
	        var helper = GetLineHelper();
            if (onlyIfUnknown) {
	            helper.UpdateUnknownQuestionnaireStatus(this);
            } else {
	            helper.UpdateQuestionnaireStatus(this);
            }
        }
    }
}
