/*
 * Models one purchase order line with its lot, serial and bin choices. From these it derives the
 * quantity to check against, whether the line is done, and the id that ties sublines to their
 * parent. A reserved quantity above zero overrides the outstanding quantity in every derived
 * check.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Purchases
{
    public class WHSPurchaseOrderLine : ISyncNavModel
    {
        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.PurchaseOrder;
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

        private decimal _qtyOutstanding;
        public decimal QtyOutstanding { 
            // A positive QtyReserved replaces the stored value: reserved 4 with 10 stored reads as
            // 4, and reserved 0 with 10 stored reads as 10.
            get { return QtyReserved > 0 ? QtyReserved : _qtyOutstanding; } 
            set { _qtyOutstanding = value; } 
        }

        public decimal QtyReserved { get; set; }

        public decimal QtyToReceive { get; set; }

        public decimal QtyReceived { get; set; }
        
        public decimal TotalQtyRead { get; set; }

        public decimal MaxQtyWithOverReceipt { get; set; }

        /// <summary>
        /// The over-receipt limit applies only when there is no reservation and the limit is
        /// nonzero. Reserved 0, limit 12 and outstanding 10 give 12; reserved 3 gives 3.
        /// </summary>
        public decimal MaxQuantity => !(QtyReserved > 0) && MaxQtyWithOverReceipt != 0 ? MaxQtyWithOverReceipt : QtyOutstanding;
        public string AssignedLotNo { get; set; }
        public string AssignedSerialNo { get; set; }

        public string SelectedLotNo { get; set; }
        public string SelectedSerialNo { get; set; }
        public string SelectedBinCode { get; set; }

        public string SelectedLicensePlateId { get; set; } = "";

        /// <summary>
        /// The selected value wins when non-empty, otherwise the assigned one is used. The result
        /// is never null, because ?? binds before the conditional.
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
        /// Requires exact equality, so over-reading also counts as not complete: outstanding 10
        /// with 11 read gives false.
        /// </summary>
        public bool Completed => QtyReserved > 0 ? QtyReserved == QtyToReceive : TotalQtyRead == QtyOutstanding;

        public string ExpirationDate { get; set; }

        public string ParentLineId => !IsParent ? DefaultLineId : null;
        /// <summary>
        /// An empty guid, or one equal to the default id, marks a parent. A null guid does not, so
        /// ParentLineId then returns the default id.
        /// </summary>
        public bool IsParent => EntryNoGuid == DefaultLineId || EntryNoGuid == "";
        public string DefaultLineId => $"{No}:{LineNo}:{AssignedLotNo}:{AssignedSerialNo}";

        public string GetSingleNavId()
        {
            return !string.IsNullOrEmpty(EntryNoGuid) ? EntryNoGuid : DefaultLineId;
        }
    }
}
