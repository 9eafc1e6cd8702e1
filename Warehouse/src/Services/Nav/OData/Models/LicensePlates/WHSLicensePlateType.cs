/*
 * License plate type record identified by its Code. It also carries an item number, the item's
 * description and a unit of measure code.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.LicensePlates
{
    public class WHSLicensePlateType: ISyncNavModel
    {
        public string GetSingleNavId()
        {
            return Code;
        }

        public string Code { get; set; }
        public string Description { get; set; }
        public string ItemNo { get; set; }
        public string ItemDescription { get; set; }
        public string UnitOfMeasureCode { get; set; }
    }
}
