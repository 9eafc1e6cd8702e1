/*
 * Purchase return line from the server, exposing derived values for quantity, completion, item
 * tracking and identity. A positive reserved quantity overrides the outstanding quantity and
 * changes how completion is judged. Selected lot and serial numbers take precedence over assigned
 * ones. Sublines are told apart from their parent line by EntryNoGuid, and DefaultLineId names the
 * parent.
 */
using System;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Purchases
{
    public class WHSPurchaseReturnLine : ISyncNavModel
    {
        /// <summary>
        /// Holds the set outstanding quantity, which the QtyOutstanding getter returns only while
        /// QtyReserved is zero or less.
        /// </summary>
        private decimal _qtyOutstanding;

        public WHSPurchaseReturnLine() { }

        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.PurchaseReturn;
        public int LineNo { get; set; }
        public string LocationCode { get; set; }
        public string QuestionnaireCode { get; set; }
        public int IntQuestionnaireStatus => 0;
        public string BinCode { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description => (Description1 + " " + Description2).Trim();
        public string ExtraInfo { get; set; }
        public int Sorting => LineNo;
        /// <summary>
        /// With 3 reserved and 5 set, the getter returns 3; with 0 reserved it returns 5.
        /// MaxQuantity follows the same value.
        /// </summary>
        public decimal QtyOutstanding { get => QtyReserved > 0 ? QtyReserved : _qtyOutstanding; set { _qtyOutstanding = value; } }
        public decimal MaxQuantity => QtyOutstanding;
        public decimal QtyReserved { get; set; }
        public decimal QtyToShip { get; set; }
        public decimal QtyShipped { get; set; }
        public decimal TotalQtyRead { get; set; }
        public string SelectedLicensePlateId { get; set; } = "";

        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }
        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }
        public string SelectedBinCode { get; set; }

        /// <summary>
        /// A non-empty selected value takes precedence; otherwise the assigned value is used, with
        /// null becoming "". The Locked flags are true whenever an assigned value exists.
        /// </summary>
        public string LotNo => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : (AssignedLotNo ?? "");
        public string SerialNo => !string.IsNullOrEmpty(SelectedSerialNo) ? SelectedSerialNo : (AssignedSerialNo ?? "");
        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);
        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }
        /// <summary>
        /// With a reservation, the line is complete when QtyToShip equals QtyReserved; otherwise it
        /// is complete when TotalQtyRead equals the unreserved outstanding quantity. Both tests
        /// need exact equality, so reading more than expected does not complete the line.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToShip : TotalQtyRead == QtyOutstanding;
        public string ParentLineId => IsParent ? null : DefaultLineId;
        /// <summary>
        /// An EntryNoGuid of "" or equal to DefaultLineId marks the parent line, and a null
        /// EntryNoGuid matches neither. Any other line reports DefaultLineId as its parent.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid == "";
        /// <summary>
        /// No "R1", LineNo 10000 and lot "L1" with no serial give "R1:10000:L1:".
        /// </summary>
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}";
        /// <summary>
        /// A null or empty EntryNoGuid falls back to DefaultLineId, so a parent line without a guid
        /// is still identified.
        /// </summary>
        public string GetSingleNavId()
        {
            return !string.IsNullOrEmpty(EntryNoGuid) ? EntryNoGuid : DefaultLineId;
        }
    }
}
