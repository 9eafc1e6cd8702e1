/*
 * Holds one shipment header with a fixed document type, shipping details and pick status.
 * PickPending is derived from the pick flags and AssignedOn from the assignment strings.
 * GetSingleNavId returns No.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSShipmentHeader : ISyncNavModel
    {
        public string No { get; set; }
        /// <summary>
        /// Always Shipment; this header has no IntType.
        /// </summary>
        public int IntDocType => (int)WarehouseDocType.Shipment;

        public string Description { get; set; }
        public string LocationCode { get; set; }

        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        public string ExternalDocumentNo { get; set; }
        public string ShippingAgentCode { get; set; }
        public string ShippingAgentName { get; set; }
        public string ShipmentMethodCode { get; set; }

        public bool RequirePick { get; set; }
        public bool CompletelyPicked { get; set; }
        /// <summary>
        /// True only when a pick is required and not yet complete. RequirePick true with
        /// CompletelyPicked false gives true; any other combination gives false.
        /// </summary>
        public bool PickPending => RequirePick && !CompletelyPicked;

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
