/*
 * License plate record from the server. GetSingleNavId returns No, so records with the same No
 * share one identifier.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.LicensePlates
{
    public class WHSLicensePlate : ISyncNavModel
    {
        public string No { get; set; }
        public string LicensePlateTypeId { get; set; }
        public string LocationCode { get; set; }
        public string BinCode { get; set; }
        public string ItemNo { get; set; }
        public bool InEmptyBin { get; set; }

        public string GetSingleNavId()
        {
            return No;
        }
    }
}
