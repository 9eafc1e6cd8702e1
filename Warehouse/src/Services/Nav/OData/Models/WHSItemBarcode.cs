/*
 * Barcode row read from OData, keyed by its Code alone, so rows with the same Code share one id.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSItemBarcode : ISyncNavModel
    {
        public string Code { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public string InternationalStandardCode { get; set; }

        private decimal qtyPerUnitOfMeasure;

        public decimal QtyPerUnitOfMeasure
        {
            get
            {
                // A value of 0 means unset and reads as 1, so a barcode without a quantity stands
                // for one base unit.
                if (this.qtyPerUnitOfMeasure == 0)
                {
                    return 1;
                }
                else
                {
                    return this.qtyPerUnitOfMeasure;
                }
            }

            set => this.qtyPerUnitOfMeasure = value;
        }

        public string GetSingleNavId()
        {
            return this.Code;
        }
    }
} 
