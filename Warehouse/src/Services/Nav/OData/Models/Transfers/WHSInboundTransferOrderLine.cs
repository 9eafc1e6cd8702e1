/*
 * Models one inbound transfer line with receipt quantities, lot and serial selections, and subline
 * links. Effective outstanding, completion, lot, serial and ids are computed from stored fields on
 * each read.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Transfers
{
    public class WHSInboundTransferOrderLine : ISyncNavModel
    {
        public string No { get; set; }

        public int IntDocType => (int)WarehouseDocType.InboundTransfer;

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

        /// <summary>
        /// Joined with a space and then trimmed, so a missing second part leaves no trailing space.
        /// </summary>
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }

        public int Sorting => LineNo;

        private decimal _qtyOutstanding;

        public decimal QtyOutstanding
        {
            // A positive QtyReserved wins: reserved 3 with 9 stored reads 3.
            get { return QtyReserved > 0 ? QtyReserved : _qtyOutstanding; }
            set { _qtyOutstanding = value; }
        }

        /// <summary>
        /// Equals the effective outstanding figure; this line has no over-receipt field.
        /// </summary>
        public decimal MaxQuantity => QtyOutstanding;

        public decimal QtyReserved { get; set; }

        public decimal QtyToReceive { get; set; }

        public decimal QtyReceived { get; set; }

        public decimal TotalQtyRead { get; set; }

        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }

        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }
        public string SelectedBinCode { get; set; }

        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// Uses a non-empty selection first, then the assignment, then an empty string.
        /// </summary>
        public string LotNo => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? "";

        public string SerialNo => !string.IsNullOrEmpty(SelectedSerialNo)
            ? SelectedSerialNo
            : AssignedSerialNo ?? "";

        /// <summary>
        /// Set whenever an assigned lot exists, independent of the selected lot.
        /// </summary>
        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);
        
        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }

        /// <summary>
        /// Requires an exact match. With no reservation, 9 outstanding needs exactly 9 read; with
        /// reservation 3, QtyToReceive must be 3.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToReceive : TotalQtyRead == QtyOutstanding;

        public string ParentLineId => !IsParent ? DefaultLineId : null;
        /// <summary>
        /// The line is a parent when the guid is empty or equals DefaultLineId. Any other guid
        /// makes it a subline, pointing to its parent through ParentLineId.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid == "";
        /// <summary>
        /// Parts are colon-joined with nulls becoming empty: T1, 20000, no lot and serial S9 give
        /// T1:20000::S9.
        /// </summary>
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}";

        public string GetSingleNavId()
        {
            return !string.IsNullOrEmpty(EntryNoGuid) ? EntryNoGuid : DefaultLineId;
        }
    }
}
