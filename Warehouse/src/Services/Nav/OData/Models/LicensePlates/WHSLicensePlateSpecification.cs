/*
 * Plain data holder with no behaviour and no GetSingleNavId, since it does not implement
 * ISyncNavModel. It groups a location, a document type number, a document line, item tracking
 * values, quantities and a plate number.
 */
namespace Warehouse.Services.Nav.OData.Models.LicensePlates
{
    public class WHSLicensePlateSpecification
    {
        public string LocationCode { get; set; }
        public int IntDocType { get; set; }
        public string No { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public string SerialNo { get; set; }
        public string LotNo { get; set; }
        public decimal Quantity { get; set; }
        public decimal QuantityBase { get; set; }
        public decimal QtyPerUnitOfMeasure { get; set; }
        public string LicensePlateNo { get; set; }
    }
}
