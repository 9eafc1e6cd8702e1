/*
 * Holds one comment line of a document, identified by its number and line number joined with an
 * underscore.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Purchases
{
    public class WHSPurchaseCommentLine : ISyncCommentModel
    {
        public string No { get; set; }
        public int LineNo { get; set; }
        public string Comment { get; set; }
        public string GetSingleNavId()
        {
            return $"{No}_{LineNo}";
        }
    }
}
