/*
 * Bin content row read from OData, covering one item, variant, unit, lot and serial in one bin,
 * with its quantity and container flag.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSBinContent : ISyncNavModel
    {
        public string LocationCode { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public decimal QuantityPerUnitOfMeasure { get; set; }
        public string Description { get; set; }
        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        public decimal Quantity { get; set; }
        public bool IsContainer { get; set; }
        public string ExpirationDate { get; set; }

        private decimal _quantityBase;

        public decimal QuantityBase
        {
            get
            {
                // A stored 0 counts as unset, and the base quantity is derived instead. Example:
                // Quantity 3 with QuantityPerUnitOfMeasure 12 gives 36.
                if (_quantityBase != 0)
                {
                    return _quantityBase;
                }

                return Quantity * QuantityPerUnitOfMeasure;
            }

            set => _quantityBase = value;
        }

        public bool InsideContainer => false;

        public string BinCode { get; set; } = "";

        public string GetSingleNavId()
        {
            // Null parts become empty strings. Example: location MAIN, bin A-01, item 1000 and
            // unit PCS, with nothing else set, gives "MAIN_A-01_1000__PCS__".
            return LocationCode + "_" + BinCode + "_" + ItemNo + "_" + VariantCode + "_" + UnitOfMeasureCode + "_" +
                   LotNo + "_" + SerialNo;
        }
    }
}
