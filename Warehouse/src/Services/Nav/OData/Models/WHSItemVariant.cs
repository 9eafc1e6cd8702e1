/*
 * Item variant row read from OData. Its id pairs item and variant, for example "1000:RED".
 * Description joins and trims both description parts.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSItemVariant : ISyncNavModel
    {
        public string ItemNo { get; set; }
        public string Code { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }

        public string Description => (Description1 + " " + Description2).Trim();

        public string GetSingleNavId()
        {
            return ItemNo + ":" + Code;
        }
    }
}
