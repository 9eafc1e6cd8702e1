/*
 * Holds one purchase return header as an ISyncNavModel. The separate assignment date and time
 * strings are combined into AssignedOn, the document type and questionnaire status are fixed, and
 * GetSingleNavId builds the sync key from number and location.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Purchases
{
    /// <summary>
    /// Purchase return header; id combines number and location.
    /// </summary>
    public class WHSPurchaseReturn : ISyncNavModel
    {
        public string No { get; set; }
        /// <summary>
        /// Computed from the enum rather than stored, so every instance reports the purchase return
        /// type.
        /// </summary>
        public int IntDocType => (int)WarehouseDocType.PurchaseReturn;
        public string Description { get; set; }
        public bool Comment { get; set; }
        public string QuestionnaireCode { get; set; }

        /// <summary>
        /// Always 0, whatever QuestionnaireCode holds, because it has no setter.
        /// </summary>
        public int IntQuestionnaireStatus => 0;

        public string LocationCode { get; set; }
        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        /// <summary>
        /// Combined assignment date and time; may be null.
        /// </summary>
        public DateTimeOffset? AssignedOn => 
        NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string VendorNo { get; set; }
        public string VendorName { get; set; }
        /// <summary>
        /// The ship-to fields are stored as given and feed neither the id nor any derived member.
        /// </summary>
        public string ShipToAddress { get; set; }
        public string ShipToAddress2 { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToPostCode { get; set; }
        public string ShipToCountryRegionCode { get; set; }
        public string ShipToCounty { get; set; }
        public int LineCount { get; set; }

        /// <summary>
        /// A null No or LocationCode concatenates as empty, so a null location gives "PR1:".
        /// </summary>
        public string GetSingleNavId()
        {
            // e.g. "PR1" at "MAIN" gives "PR1:MAIN".
            return No + ":" + LocationCode;
        }
        
    }
}
