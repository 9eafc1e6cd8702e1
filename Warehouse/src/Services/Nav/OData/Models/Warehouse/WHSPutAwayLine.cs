/*
 * Holds one put-away line. Lot and serial numbers resolve from a selected value first and then an
 * assigned one. Whether they are locked depends on the document type derived from IntType. Parent
 * and subline identity, the identifier and completion follow the "No:LineNo" scheme shared with
 * the pick and movement lines.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSPutAwayLine : ISyncNavModel
    {
        public string No { get; set; }
        public int IntType { get; set; }

        /// <summary>
        /// Only ActivityType.InvtPutAway gives InvtPutAway; any other IntType gives PutAway.
        /// </summary>
        public int IntDocType => IntType == (int)ServicesHelper.ActivityType.InvtPutAway ? (int)WarehouseDocType.InvtPutAway : (int)WarehouseDocType.PutAway;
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
        public string BaseUnitOfMeasureCode { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }

        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }
        public int Sorting { get; set; }

        public decimal QtyOutstanding { get; set; }
        public decimal MaxQuantity => QtyOutstanding;
        public decimal QtyOutstandingBase { get; set; }

        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }

        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }

        /// <summary>
        /// Reads SelectedLotNo if it is non-empty, otherwise AssignedLotNo, and "" when both are
        /// null. The setter writes only SelectedLotNo, so setting "" exposes the assigned value
        /// again.
        /// </summary>
        public string LotNo { get => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? ""; set => SelectedLotNo = value; }
        public string SerialNo { get => !string.IsNullOrEmpty(SelectedSerialNo) ? SelectedSerialNo : AssignedSerialNo ?? ""; set => SelectedSerialNo = value; }

        /// <summary>
        /// For a warehouse PutAway the lot is always locked. For InvtPutAway it is locked only when
        /// AssignedLotNo is non-empty. LockedSerialNo below follows the same rule.
        /// </summary>
        public bool LockedLotNo => IntDocType == (int)WarehouseDocType.PutAway || !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => IntDocType == (int)WarehouseDocType.PutAway || !string.IsNullOrEmpty(AssignedSerialNo);

        public string SelectedBinCode { get; set; }
        /// <summary>
        /// Starts as "" rather than null.
        /// </summary>
        public string SelectedLicensePlateId { get; set; } = "";
        public decimal QtyToHandle { get; set; }
        public decimal QtyToHandleBase { get; set; }
        public bool UsingBaseUnitOfMeasure { get; set; }

        public string ActionType { get; set; }
        public decimal TotalQtyRead { get; set; }
        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }

        public int SublineNo { get; set; }
        public bool HasSublines { get; set; } 
        /// <summary>
        /// Exact decimal equality: with QtyOutstanding 8, a TotalQtyRead of 8 completes the line,
        /// and 7 or 9 does not.
        /// </summary>
        public bool Completed => TotalQtyRead == QtyOutstanding; 

        public string ParentLineId => !IsParent ? $"{No}:{LineNo}" : null;
        /// <summary>
        /// A parent when EntryNoGuid is "" or equals "No:LineNo"; a null EntryNoGuid counts as a
        /// subline.
        /// </summary>
        public bool IsParent => EntryNoGuid == $"{No}:{LineNo}" || EntryNoGuid == "";

        /// <summary>
        /// A non-empty EntryNoGuid wins; otherwise the key is "No:LineNo", so parents and rows
        /// without an EntryNoGuid share it.
        /// </summary>
        public string GetSingleNavId()
        {
            if (!string.IsNullOrEmpty(EntryNoGuid))
                return EntryNoGuid;
            return $"{No}:{LineNo}";
        }
    }
}
