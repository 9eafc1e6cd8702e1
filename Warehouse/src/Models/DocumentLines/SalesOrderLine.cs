/*
 * Keeps one sales order line as a Realm object, holding the quantities, bin, tracking, container
 * and sync fields that Realm persists. Enum and base-unit values are worked out from stored ints
 * and decimals rather than persisted, and their setters raise change notifications so bound views
 * refresh. The OnPropertyChanged override passes changes of stored properties on to the computed
 * properties built from them. Questionnaire status updates go to a DocumentLineHelper that is
 * created new on each call.
 */
using Realms;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines
{
	/// <summary>
	/// This object contains information about requsted or purchased items.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class SalesOrderLine : RealmObject, IDocumentLine, ISyncLocalModel
	{

		[PrimaryKey]
		[Preserve]
		public string Id { get; set; }

		[Indexed]
		[Preserve]
		public string No { get; set; }

		public WarehouseDocType DocType
		{
			get { return (WarehouseDocType)IntDocType; }
		}

		[Preserve]
		public int IntDocType { get; set; }

		[Preserve]
		public string QuestionnaireCode { get; set; }

		/// <summary>
		/// This ignored property represents IntQuestionnaireStatus-property, 
		/// because Realm doesn't allow Enum values in the json constructor
		/// </summary>
		public Questionnaires.QuestionnaireStatus QuestionnaireStatus
		{
			get
			{
				// A line that is no longer valid in its realm reports Unknown instead of reading
				// its stored int.
				if (IsValid)
					return (Questionnaires.QuestionnaireStatus)IntQuestionnaireStatus;

				return Questionnaires.QuestionnaireStatus.Unknown;
			}

			set
			{
				// The comparison goes through the getter, so assigning the current value raises no
				// notification.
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
		public string LocationCode { get; set; }

		[Indexed]
		[Preserve]
		public string BinCode { get; set; }

		[Preserve]
		public string SelectedBinCode { get; set; }

		[Indexed]
		[Preserve]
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

		// Base value
		public decimal QtyOutstandingBase
		{
			// Worked through the code, QtyOutstanding 2.5 with QtyPerUnitOfMeasure 0.333333 gives
			// 0.8333325, which rounds to 0.83333 at five decimals.
			get { return Math.Round(QtyOutstanding * QtyPerUnitOfMeasure, 5); }
			// The setter stores nothing. It only raises a notification when the given value
			// differs from the computed one.
			set
			{
				if (Decimal.Equals(QtyOutstandingBase, value))
					return;

				OnPropertyChanged(nameof(QtyOutstandingBase));
			}
		}

		// Returns QtyToShip for SO
		public decimal SelectedQuantity
		{
			// On a sales order the selected quantity is the quantity to ship.
			get { return QtyToShip; }
			set
			{
				if (Decimal.Equals(SelectedQuantity, value))
					return;

				QtyToShip = value;
				// SelectedQuantityBase is worked out from QtyToShip, so it is notified along with
				// SelectedQuantity.
				OnPropertyChanged(nameof(SelectedQuantityBase));
				OnPropertyChanged(nameof(SelectedQuantity));
			}
		}

		public decimal SelectedQuantityBase
		{
			// For example, QtyToShip 2 with QtyPerUnitOfMeasure 6 gives a base quantity of 12.
			get { return Math.Round(SelectedQuantity * QtyPerUnitOfMeasure, 5); }
			set
			{
				if (Decimal.Equals(SelectedQuantityBase, value))
					return;

				OnPropertyChanged(nameof(SelectedQuantityBase));
			}
		}


		[Preserve]
		public bool UsingBaseUnitOfMeasure { get; set; }
		[Preserve]
		public decimal QtyToShip { get; set; }
		[Preserve]
		public decimal QtyShipped { get; set; }

		/// <summary>
		/// Tells whether this line is modified, and should be deleted or uploaded
		/// </summary>
		[Preserve]
		public bool Modified { get; set; }

		[Preserve]
		public string LotNo { get; set; } = "";
		[Preserve]
		public bool LockedLotNo { get; set; }

		[Preserve]
		public string SerialNo { get; set; } = "";
		[Preserve]
		public bool LockedSerialNo { get; set; }

		[Preserve]
		public bool Completed { get; set; }

		[Preserve]
		public string SyncId { get; set; }

		[Preserve]
		public int ServerEntryNo { get; set; }

		[Indexed]
		[Preserve]
		public string ParentLineId { get; set; }

		[Preserve]
		public int SublineNo { get; set; }

		[Preserve]
		public DateTimeOffset? ExpirationDate { get; set; }

		[Preserve]
		public bool HasSublines { get; set; }

		[Preserve]
		public string ActionType { get; set; }

		[Preserve]
		public bool IsContainer { get; set; }

		[Preserve]
		public bool HasContents { get; set; }

		[Preserve]
		public bool IncludedInContainer { get; set; }

		[Preserve]
		public string SelectedLicensePlateId { get; set; } = "";

		public bool IsSubline
		{
			// Any line whose ParentLineId is set counts as a subline. Invalid objects report
			// false.
			get { return IsValid && ParentLineId != null; }
		}

		public bool HasTracking
		{
			get { return IsValid && (!string.IsNullOrWhiteSpace(SerialNo) || !string.IsNullOrWhiteSpace(LotNo)); }
		}

		public bool CanBeDeleted
		{
			// Only an empty container or a subline may be deleted.
			get { return (IsContainer && !HasContents) || IsSubline; }
		}

		/// <summary>
		/// Changes to stored properties also raise notifications for the computed properties that
		/// read them.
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
					// StatusColor is raised by name because no member with that name is declared
					// in this class.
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

		private DocumentLineHelper<SalesOrderHeader, SalesOrderLine> GetLineHelper()
		{
			return new DocumentLineHelper<SalesOrderHeader, SalesOrderLine>();
		}

		/// <summary>
		/// With onlyIfUnknown set, the helper's unknown-status update is used. Otherwise the status
		/// is updated without that condition.
		/// </summary>
		public void UpdateQuestionnaireStatus(bool onlyIfUnknown = false)
		{
			var salesLineHelper = GetLineHelper();

			if (onlyIfUnknown)
			{
				salesLineHelper.UpdateUnknownQuestionnaireStatus(this);
				return;
			}

			salesLineHelper.UpdateQuestionnaireStatus(this);
		}
	}
}
