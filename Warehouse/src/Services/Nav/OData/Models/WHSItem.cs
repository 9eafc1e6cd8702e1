/*
 * Item master row read from OData with its units, GTIN, container flag and tracking settings,
 * keyed by item number. The tracking flags come in serial and lot pairs. There is one pair each
 * for purchase, purchase return, transfer, warehouse, sales return and sales.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSItem : ISyncNavModel
    {
        public string PutAwayUnifOfMeasure { get; set; } = "";
        public string No { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }

        /// <summary>
        /// Joins both description parts and trims the result, so a missing part leaves no stray
        /// space. Example: "Box" and null give "Box", and two nulls give "".
        /// </summary>
        public string Description => (Description1 + " " + Description2).Trim();
        public string BaseUnitOfMeasure { get; set; }
        public string BaseUOMInternationalStdCode { get; set; }
        public string GTIN { get; set; }
        public bool IsContainer { get; set; }
        public bool TrackSerialNo { get; set; }
        public bool TrackLotNo { get; set; }
        public bool SerialPurchaseTracking { get; set; }
        public bool LotPurchaseTracking { get; set; }
        public bool SerialPurchaseReturnTracking { get; set; }
        public bool LotPurchaseReturnTracking { get; set; }
        public bool SerialTransferTracking { get; set; }
        public bool LotTransferTracking { get; set; }
        public bool SerialWarehouseTracking { get; set; }
        public bool LotWarehouseTracking { get; set; }
        public bool SerialSalesReturnTracking { get; set; }
        public bool LotSalesReturnTracking { get; set; }
        public bool SerialSalesTracking { get; set; }
        public bool LotSalesTracking { get; set; }

        public string GetSingleNavId()
        {
            return No;
        }
    }
}
