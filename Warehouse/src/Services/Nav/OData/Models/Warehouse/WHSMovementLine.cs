/*
 * Holds one movement line. The identity members split rows into parent lines and sublines, with No
 * and LineNo forming the shared "No:LineNo" key. IntType chooses the document type, and
 * Description joins the two text parts. Lot and serial numbers are always reported as locked.
 * Completion is an exact comparison of the quantity read against the outstanding quantity.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSMovementLine : ISyncNavModel
    {
        public string No { get; set; }
        public int IntType { get; set; }

        /// <summary>
        /// Only ActivityType.InvtMovement gives InvtMovement; any other IntType gives Movement.
        /// </summary>
        public int IntDocType => IntType == (int)ServicesHelper.ActivityType.InvtMovement ? (int)WarehouseDocType.InvtMovement : (int)WarehouseDocType.Movement;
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
        /// <summary>
        /// A null part concatenates as empty, and Trim drops the leftover space: "Box" plus null
        /// gives "Box".
        /// </summary>
        public string Description => (Description1 + " " + Description2).Trim();

        public string ExtraInfo { get; set; }
        public int Sorting { get; set; }

        public decimal QtyOutstanding { get; set; }
        public decimal MaxQuantity => QtyOutstanding;
        public decimal QtyOutstandingBase { get; set; }

        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        /// <summary>
        /// Fixed true for every movement line, unlike pick and receipt lines, which lock only when
        /// a lot or serial number is assigned.
        /// </summary>
        public bool LockedLotNo => true;
        public bool LockedSerialNo => true;

        public string ActionType { get; set; }
        public decimal TotalQtyRead { get; set; }
        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public bool HasSublines { get; set; }

        public decimal QtyToHandle { get; set; }
        public decimal QtyToHandleBase { get; set; }
        public bool UsingBaseUnitOfMeasure { get; set; }
        public string SelectedBinCode { get; set; }

        /// <summary>
        /// Sublines (several bins per line) reference "No:LineNo" as their parent; parents yield null.
        /// </summary>
        public string ParentLineId => !IsParent ? $"{No}:{LineNo}" : null;
        /// <summary>
        /// A row is a parent when EntryNoGuid is "" or equals "No:LineNo". For No "MV1" and LineNo
        /// 10000, "MV1:10000" is a parent and "x7" is a subline whose ParentLineId is "MV1:10000".
        /// A null EntryNoGuid matches neither test, so it counts as a subline.
        /// </summary>
        public bool IsParent => EntryNoGuid == $"{No}:{LineNo}" || EntryNoGuid == "";

        /// <summary>
        /// Exact decimal equality: with QtyOutstanding 5, reading 4 or 6 both leave the line
        /// incomplete.
        /// </summary>
        public bool Completed => TotalQtyRead == QtyOutstanding;
        /// <summary>
        /// Returns EntryNoGuid when it is non-empty, otherwise "No:LineNo". A parent with
        /// EntryNoGuid "" and one with EntryNoGuid "No:LineNo" therefore get the same identifier.
        /// </summary>
        public string GetSingleNavId()
        {
            if (!string.IsNullOrEmpty(EntryNoGuid))
                return EntryNoGuid;
            return $"{No}:{LineNo}";
        }
    }
}
