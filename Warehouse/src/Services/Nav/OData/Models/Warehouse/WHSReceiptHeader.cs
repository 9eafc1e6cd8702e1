/*
 * Holds one receipt header with a fixed document type, a vendor shipment reference and counts.
 * AssignedOn combines the assignment date and time strings on each read. GetSingleNavId returns
 * No.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSReceiptHeader : ISyncNavModel
    {
        public string No { get; set; }
        /// <summary>
        /// Always Receipt; this header has no IntType.
        /// </summary>
        public int IntDocType => (int)WarehouseDocType.Receipt;

        public string Description { get; set; }
        public string LocationCode { get; set; }

        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        public string VendorShipmentNo { get; set; }
        public bool Comment { get; set; }

        public int LineCount { get; set; }
        public int Sorting { get; set; }

        /// <summary>
        /// Recomputed from AssignmentDate and AssignmentTime on every read through
        /// NavTypeHelper.CombineNavDateTime.
        /// </summary>
        public DateTimeOffset? AssignedOn => NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string QuestionnaireCode { get; set; }
        public int IntQuestionnaireStatus => 0;
        public string GetSingleNavId()
        {
            return No;
        }
    }
}
