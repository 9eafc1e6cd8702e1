/*
 * Holds one receipt line whose outstanding quantity, upper limit and completion each depend on
 * reserved, expected and over-receipt quantities, in a fixed order of precedence. Lot and serial
 * numbers resolve from a selected value first and then an assigned one. The default identifier
 * includes the assigned lot and serial, which lets one source line appear once per tracking
 * combination.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSReceiptLine : ISyncNavModel
    {
        /// <summary>
        /// Holds only the value assigned to QtyOutstanding; the getter may return something else.
        /// </summary>
        private decimal _qtyOutstanding;

        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.Receipt;

        public int LineNo { get; set; }
        public string SourceNo { get; set; }

        public string LocationCode { get; set; }

        public string QuestionnaireCode { get; set; }
        public int IntQuestionnaireStatus => 0;
        public string BinCode { get; set; }
        public string ItemNo { get; set; }

        public decimal Quantity { get; set; }
        /// <summary>
        /// Precedence is QtyReserved if it is above 0, then QtyExpected if UseExpectedQty is set,
        /// then the stored value. For example, after setting 10, a QtyReserved of 4 reads 4. With
        /// QtyReserved 0 and UseExpectedQty true and QtyExpected 7 it reads 7; otherwise it reads
        /// 10.
        /// </summary>
        public decimal QtyOutstanding { get => QtyReserved > 0 ? QtyReserved : UseExpectedQty ? QtyExpected : _qtyOutstanding; set => _qtyOutstanding = value; }
     
        public decimal QtyReserved { get; set; }
        public decimal QtyToReceive { get; set; }
        public decimal QtyReceived { get; set; }

        public decimal MaxQtyWithOverReceipt { get; set; }
        /// <summary>
        /// MaxQtyWithOverReceipt applies only when UseExpectedQty is off, nothing is reserved, and
        /// the value is nonzero. With QtyOutstanding 10, a value of 12 gives 12 and 0 gives 10. A
        /// nonzero value is used as it is even if it is below QtyOutstanding, so 8 gives 8.
        /// </summary>
        public decimal MaxQuantity => !UseExpectedQty && QtyReserved <= 0 && MaxQtyWithOverReceipt != decimal.Zero ? MaxQtyWithOverReceipt : QtyOutstanding;

        public string UnitOfMeasureCode { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }

        public string VariantCode { get; set; }

        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }
        public int Sorting { get; set; }

        public string SelectedBinCode { get; set; }

        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }
        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }
        /// <summary>
        /// Prefers a non-empty SelectedLotNo, then AssignedLotNo, then "". The setter stores only
        /// the selected value. SerialNo below works the same way.
        /// </summary>
        public string LotNo { get => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? ""; set => SelectedLotNo = value; }
        public string SerialNo { get => !string.IsNullOrEmpty(SelectedSerialNo) ? SelectedSerialNo : AssignedSerialNo ?? ""; set => SelectedSerialNo = value; }
        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);
        public string ExpirationDate { get; set; }
        public string SelectedLicensePlateId { get; set; } = "";

        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }

        public bool UseExpectedQty { get; set; }
        public decimal QtyExpected { get; set; }

        public decimal TotalQtyRead { get; set; }

        /// <summary>
        /// With a reservation, the line is complete when QtyToReceive equals QtyReserved and
        /// TotalQtyRead is ignored. Without one, it compares TotalQtyRead with QtyOutstanding,
        /// which may itself be QtyExpected.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToReceive : TotalQtyRead == QtyOutstanding;
        public string ParentLineId => !IsParent ? DefaultLineId : null;
        /// <summary>
        /// A parent when EntryNoGuid is "", equals DefaultLineId, or equals DefaultLineId minus a
        /// trailing "::". For No "R1" and LineNo 10000 with no lot or serial, DefaultLineId is
        /// "R1:10000::", so an EntryNoGuid of "R1:10000" also counts as a parent.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid + "::" == DefaultLineId || EntryNoGuid == "";
        /// <summary>
        /// A null lot or serial formats as empty, so an untracked line yields "No:LineNo::".
        /// </summary>
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}"; 
        /// <summary>
        /// Returns a non-empty EntryNoGuid, otherwise DefaultLineId, so rows differing only in
        /// assigned lot or serial get distinct keys.
        /// </summary>
        public string GetSingleNavId()
        {
            if (!string.IsNullOrEmpty(EntryNoGuid))
                return EntryNoGuid;
            return DefaultLineId;
        }
    }
}
