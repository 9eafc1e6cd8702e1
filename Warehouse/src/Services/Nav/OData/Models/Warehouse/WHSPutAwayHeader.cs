/*
 * Holds one put-away header. IntType chooses between inventory and warehouse put-away, and the
 * take and place counts give the lines to handle. LineCount returns an explicit positive value
 * when one is set and otherwise falls back to that computed count. This mirrors the pick header
 * with take and place swapped.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSPutAwayHeader : ISyncNavModel
    {
        public string No { get; set; }
        public int IntType { get; set; }

        /// <summary>
        /// Only ActivityType.InvtPutAway gives InvtPutAway; any other IntType gives PutAway.
        /// </summary>
        public int IntDocType => IntType == (int)ServicesHelper.ActivityType.InvtPutAway ? (int)WarehouseDocType.InvtPutAway : (int)WarehouseDocType.PutAway;
        public string Description { get; set; }
        public string LocationCode { get; set; }

        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        public bool Comment { get; set; }
        public int TakeCount { get; set; }
        public int PlaceCount { get; set; }
        public bool RequiresTake { get; set; }

        /// <summary>
        /// Take lines count only when RequiresTake is set: with TakeCount 2 and PlaceCount 5 this
        /// gives 7 when it is true and 5 when it is false.
        /// </summary>
        public int LinesToHandle => RequiresTake ? TakeCount + PlaceCount : PlaceCount;
        private int _lineCount = 0;
        /// <summary>
        /// A stored value is used only when it is above 0; 0 or a negative value falls back to
        /// LinesToHandle.
        /// </summary>
        public int LineCount { get => _lineCount > 0 ? _lineCount : LinesToHandle; set => _lineCount = value; }
        public int Sorting { get; set; }

        public DateTimeOffset? AssignedOn => NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string QuestionnaireCode { get; set; }
        public int IntQuestionnaireStatus => 0;
        public string GetSingleNavId()
        {
            return No;
        }
    }
}
