/*
 * Holds one shipment line. A positive reservation overrides the outstanding quantity and decides
 * completion. Lot and serial numbers are read-only, resolved from selected values first and then
 * assigned ones. Identity uses a default key that includes the assigned lot and serial, like
 * receipt lines.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSShipmentLine : ISyncNavModel
    {
        /// <summary>
        /// Stores only the assigned outstanding quantity; a positive QtyReserved overrides it on
        /// read.
        /// </summary>
        private decimal _qtyOutstanding;

        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.Shipment;

        public int LineNo { get; set; }
        public string SourceNo { get; set; }

        public string LocationCode { get; set; }

        public string QuestionnaireCode { get; set; }
        public int IntQuestionnaireStatus => 0;
        public string BinCode { get; set; }
        public string ZoneCode { get; set; }
        public string ShelfNo { get; set; }

        public string ItemNo { get; set; }
        public string VariantCode { get; set; }

        public decimal Quantity { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }

        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }
        public int Sorting { get; set; }

        /// <summary>
        /// A QtyReserved above 0 replaces the stored value: after setting 10, a QtyReserved of 3
        /// reads 3, and a QtyReserved of 0 reads 10. MaxQuantity follows whichever value this
        /// returns.
        /// </summary>
        public decimal QtyOutstanding { get => QtyReserved > 0 ? QtyReserved : _qtyOutstanding; set => _qtyOutstanding = value; }
        public decimal MaxQuantity => QtyOutstanding;
        public decimal QtyReserved { get; set; }

        public decimal QtyToShip { get; set; }
        public decimal QtyPicked { get; set; }
        public decimal QtyShipped { get; set; }

        public decimal TotalQtyRead { get; set; }

        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }
        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }
        /// <summary>
        /// No setter here, so the value can change only through SelectedLotNo or AssignedLotNo. A
        /// non-empty selection wins, then the assigned value, then "".
        /// </summary>
        public string LotNo { get => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? ""; }
        public string SerialNo { get => !string.IsNullOrEmpty(SelectedSerialNo) ? SelectedSerialNo : AssignedSerialNo ?? ""; }
        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);
        public string SelectedLicensePlateId { get; set; } = "";

        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }

        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }

        /// <summary>
        /// With a reservation, the line is complete when QtyToShip equals QtyReserved and the
        /// quantity read is ignored. Without one, TotalQtyRead must equal QtyOutstanding exactly.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToShip : TotalQtyRead == QtyOutstanding;

        public string ParentLineId => !IsParent ? DefaultLineId : null;
        /// <summary>
        /// A parent when EntryNoGuid is "", equals DefaultLineId, or plus "::" equals it. The last
        /// case covers "No:LineNo" when no lot or serial is assigned.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid + "::" == DefaultLineId || EntryNoGuid == "";
        /// <summary>
        /// Null lot or serial numbers format as empty, giving "No:LineNo::" for an untracked line.
        /// </summary>
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}"; 

        /// <summary>
        /// A non-empty EntryNoGuid wins; otherwise DefaultLineId is returned, keeping rows with
        /// different assigned lots or serials apart.
        /// </summary>
        public string GetSingleNavId()
        {
            if (!string.IsNullOrEmpty(EntryNoGuid))
                return EntryNoGuid;
            return DefaultLineId;
        }
    }
}
