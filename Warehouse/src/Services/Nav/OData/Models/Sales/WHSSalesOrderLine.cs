/*
 * Models one sales order line with its lot, serial and bin selections. Its effective quantities,
 * completion state and parent or subline identity are derived from the stored fields. There is no
 * over-delivery allowance, so MaxQuantity is simply the effective outstanding quantity.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Sales
{
    public class WHSSalesOrderLine : ISyncNavModel
    {
        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.SalesOrder;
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
        /// A null half adds nothing after trimming: Description1 Bolt with Description2 null gives
        /// Bolt.
        /// </summary>
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }

        public int Sorting => LineNo;

        private decimal _qtyOutstanding;

        public decimal QtyOutstanding
        {
            // A positive reservation overrides the stored figure, so reserved 2 with 8 stored
            // reads as 2.
            get { return QtyReserved > 0 ? QtyReserved : _qtyOutstanding; }
            set { _qtyOutstanding = value; }
        }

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

        public string SelectedLicensePlateId { get; set; } = "";

        public string LotNo => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? "";

        /// <summary>
        /// Uses the selected serial first, then the assigned one, then an empty string, so the
        /// result is never null.
        /// </summary>
        public string SerialNo => !string.IsNullOrEmpty(SelectedSerialNo) ? SelectedSerialNo : AssignedSerialNo ?? "";

        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);

        /// <summary>
        /// True whenever an assigned serial is present, regardless of any selected one.
        /// </summary>
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);

        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }


        /// <summary>
        /// Reserved lines compare against QtyToShip. Others need TotalQtyRead to match the
        /// outstanding amount exactly, for example 8 of 8.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToShip : TotalQtyRead == QtyOutstanding;
        public string ParentLineId => !IsParent ? DefaultLineId : null;
        /// <summary>
        /// An empty guid, or one equal to DefaultLineId, means parent; a null guid is not a parent.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid == "";
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}";
        public string GetSingleNavId()
        {
            // The guid is the key when present; otherwise the composed default id is used, for
            // example SO1:10000::.
            return !string.IsNullOrEmpty(EntryNoGuid) ? EntryNoGuid : DefaultLineId;
        }

    }
}
