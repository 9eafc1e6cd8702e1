/*
 * Holds one comment line of a sales document; its id joins document number and line number, for
 * example SO1_10000.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Sales
{
    public class WHSSalesCommentLine : ISyncCommentModel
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
