/*
 * Holds one movement header. The numeric IntType selects between two movement document types, and
 * AssignedOn combines the assignment date and time strings on each read. GetSingleNavId returns
 * No.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSMovementHeader : ISyncNavModel
    {
        public string No { get; set; }
        public int IntType { get; set; }
        /// <summary>
        /// Only ActivityType.InvtMovement maps to InvtMovement; every other IntType value maps to
        /// Movement.
        /// </summary>
        public int IntDocType => IntType == (int)ServicesHelper.ActivityType.InvtMovement ? (int)WarehouseDocType.InvtMovement : (int)WarehouseDocType.Movement;
        public string Description { get; set; }
        public string LocationCode { get; set; }

        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        public bool Comment { get; set; }
        public int LineCount { get; set; }
        public int Sorting { get; set; }

        public string QuestionnaireCode { get; set; }
        public int IntQuestionnaireStatus => 0;

        /// <summary>
        /// Recomputed from AssignmentDate and AssignmentTime on every read through
        /// NavTypeHelper.CombineNavDateTime.
        /// </summary>
        public DateTimeOffset? AssignedOn => NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string GetSingleNavId()
        {
            return No;
        }
    }
}
