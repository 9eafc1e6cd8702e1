/*
 * One content line of a license plate, carrying item, tracking, bin and quantity data. It is
 * identified within its plate by line number.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.LicensePlates
{
    public class WHSLicensePlateContent: ISyncNavModel
    {
        public int LineNo { get; set; }
        public string LicensePlateId { get; set; }
        public string BinCode { get; set; }
        public string LocationCode { get; set; }
        public string ItemNo { get; set; }
        public string Description { get; set; }
        public string VariantCode { get; set; }
        public string SerialNo { get; set; }
        public string LotNo { get; set; }
        public decimal Quantity { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public decimal QuantityPerUnitOfMeasure { get; set; }
        public decimal QuantityBase { get; set; }
        public bool IsContainer { get; set; }
        /// <summary>
        /// Always true for every content line, whereas IsContainer is set from the data.
        /// </summary>
        public bool InsideContainer => true;

        public string GetSingleNavId()
        {
            return $"{LicensePlateId}:{LineNo}";
        }
    }
}
