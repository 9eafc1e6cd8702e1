/*
 * Models one outbound transfer line with quantities to ship and shipped, lot, serial, bin and
 * license plate selections, and subline links. Effective outstanding, limits, completion and keys
 * are derived on every read, with a positive reservation overriding the stored outstanding
 * quantity.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Transfers
{
    public class WHSOutboundTransferOrderLine : ISyncNavModel
    {
        public string No { get; set; }

        public int IntDocType => (int)WarehouseDocType.OutboundTransfer;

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
        /// Trimming removes the separator when a half is missing: Pallet plus null gives Pallet.
        /// </summary>
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }

        public int Sorting => LineNo;

        private decimal _qtyOutstanding;

        public decimal QtyOutstanding
        {
            // A reservation above zero is used instead: reserved 5 with 12 stored reads 5.
            get { return QtyReserved > 0 ? QtyReserved : _qtyOutstanding; }
            set { _qtyOutstanding = value; }
        }

        /// <summary>
        /// There is no over-shipment allowance; the cap is the effective outstanding amount.
        /// </summary>
        public decimal MaxQuantity => QtyOutstanding;

        public decimal QtyReserved { get; set; }

        public decimal QtyToShip { get; set; }

        public decimal QtyShipped { get; set; }

        public decimal TotalQtyRead { get; set; }

        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }

        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }
        public string SelectedBinCode { get; set; }

        /// <summary>
        /// Defaults to an empty string rather than null.
        /// </summary>
        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// The selection beats the assignment, and the fallback yields an empty string when no lot
        /// is assigned.
        /// </summary>
        public string LotNo => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? "";

        public string SerialNo => !string.IsNullOrEmpty(SelectedSerialNo)
            ? SelectedSerialNo
            : AssignedSerialNo ?? "";

        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);

        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }


        /// <summary>
        /// Reserved lines are done when QtyToShip equals the reservation. Others are done when
        /// reads equal outstanding exactly, so 7 read of 6 is not done.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToShip : TotalQtyRead == QtyOutstanding;

        public string ParentLineId => !IsParent ? DefaultLineId : null;
        /// <summary>
        /// A null guid matches neither test, so the line is treated as a subline of its default id.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid == "";
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}";

        public string GetSingleNavId()
        {
            // Uses the guid first; an empty or null guid falls back to DefaultLineId, for example
            // T2:10000:L5:.
            return !string.IsNullOrEmpty(EntryNoGuid) ? EntryNoGuid : DefaultLineId;
        }

    }
}
