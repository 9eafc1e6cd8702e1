/*
 * Holds one pick line. Lot and serial numbers come from a value chosen by the user or one assigned
 * upstream, with the chosen value taking precedence on read. Lock flags report only whether a
 * value was assigned. Parent and subline identity and completion follow the same "No:LineNo"
 * scheme as movement lines.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSPickLine : ISyncNavModel
    {
        public string No { get; set; }
        public int IntType { get; set; }

        /// <summary>
        /// Only ActivityType.InvtPick gives InvtPick; any other IntType gives Pick.
        /// </summary>
        public int IntDocType => IntType == (int)ServicesHelper.ActivityType.InvtPick ? (int)WarehouseDocType.InvtPick : (int)WarehouseDocType.Pick;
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

        public string SelectedSerialNo { get; set; }
        public string SelectedLotNo { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; } 
        
        /// <summary>
        /// Reads SelectedLotNo if it is non-empty, otherwise AssignedLotNo, and "" when both are
        /// null. The setter writes only SelectedLotNo. For example, with AssignedLotNo "L1",
        /// setting "L2" reads "L2", and setting "" reads "L1" again.
        /// </summary>
        public string LotNo { get => !string.IsNullOrEmpty(SelectedLotNo) ? SelectedLotNo : AssignedLotNo ?? "" ; set => SelectedLotNo = value; }
        public string SerialNo { get => !string.IsNullOrEmpty(SelectedSerialNo) ? SelectedSerialNo : AssignedSerialNo ?? ""; set => SelectedSerialNo = value; }

        /// <summary>
        /// True only when AssignedLotNo is non-empty. Neither the getter nor the setter of LotNo
        /// checks this flag.
        /// </summary>
        public bool LockedLotNo => !string.IsNullOrEmpty(AssignedLotNo);
        public bool LockedSerialNo => !string.IsNullOrEmpty(AssignedSerialNo);

        public string ActionType { get; set; }
        public string SelectedBinCode { get; set; }
        /// <summary>
        /// Starts as "" rather than null.
        /// </summary>
        public string SelectedLicensePlateId { get; set; } = "";

        public decimal QtyToHandle { get; set; }
        public decimal QtyToHandleBase { get; set; }
        public bool UsingBaseUnitOfMeasure { get; set; }

        public decimal TotalQtyRead { get; set; }
        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }

        /// <summary>
        /// Exact decimal equality between TotalQtyRead and QtyOutstanding; any over-read or
        /// under-read leaves the line incomplete.
        /// </summary>
        public bool Completed => TotalQtyRead == QtyOutstanding;


        public string ParentLineId => !IsParent ? $"{No}:{LineNo}" : null;
        /// <summary>
        /// A parent when EntryNoGuid is "" or equals "No:LineNo". A null EntryNoGuid matches
        /// neither test, so it is treated as a subline whose ParentLineId is "No:LineNo".
        /// </summary>
        public bool IsParent => EntryNoGuid == $"{No}:{LineNo}" || EntryNoGuid == "";


        /// <summary>
        /// Returns a non-empty EntryNoGuid, otherwise "No:LineNo". This means a parent row and a
        /// row with no EntryNoGuid both resolve to the same key.
        /// </summary>
        public string GetSingleNavId()
        {
            if (!string.IsNullOrEmpty(EntryNoGuid))
                return EntryNoGuid;
            return $"{No}:{LineNo}";
        }
    }
}
