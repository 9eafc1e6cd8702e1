/*
 * Holds a purchase order header read from NAV. The document type is fixed by the class, and the
 * assignment moment is built from separate date and time text fields.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Purchases
{
    public class WHSPurchaseOrder : ISyncNavModel
    {
        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.PurchaseOrder;
        public string Description { get; set; }
        public bool Comment { get; set; }
        public string LocationCode { get; set; }
        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        /// <summary>
        /// Recomputed on every read from the two text fields. It is nullable, so callers must
        /// handle a missing assignment.
        /// </summary>
        public DateTimeOffset? AssignedOn => 
        NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string VendorNo { get; set; }
        public string VendorName { get; set; }
        public string QuestionnaireCode { get; set; }

        public int IntQuestionnaireStatus => 0;

        public int LineCount { get; set; }

        public string GetSingleNavId()
        {
            return No + ":" + LocationCode;
        }
        
    }
}
