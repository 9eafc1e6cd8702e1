/*
 * Company entry read from OData. Its name alone serves as its sync id.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSCompany : ISyncNavModel
    {
        public string Name { get; set; }

        public string GetSingleNavId()
        {
            return Name;
        }
    }
}
