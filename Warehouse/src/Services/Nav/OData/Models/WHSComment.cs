/*
 * Comment line read from OData and also exposed through ISyncCommentModel. Its id joins all four
 * key fields with underscores, so each line number of one document gets its own id.
 */
using System;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSComment : ISyncCommentModel, ISyncNavModel
    {
        public string TableName { get; set; }
        public string Type { get; set; }
        public string No { get; set; }
        public int LineNo { get; set; }
        public string Comment { get; set; }

        public string GetSingleNavId()
        {
            return $"{TableName}_{Type}_{No}_{LineNo}";
        }
    }
}
