/*
 * Holds one pick header. IntType chooses between inventory and warehouse pick, and the take and
 * place counts give the number of lines to handle. LineCount returns an explicit positive value
 * when one is set and otherwise falls back to that computed count. AssignedOn and GetSingleNavId
 * work as on the other headers.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Warehouse
{
    public class WHSPickHeader : ISyncNavModel
    {
        public string No { get; set; }
        public int IntType { get; set; }

        /// <summary>
        /// Only ActivityType.InvtPick gives InvtPick; any other IntType gives Pick.
        /// </summary>
        public int IntDocType => IntType == (int)ServicesHelper.ActivityType.InvtPick ? (int)WarehouseDocType.InvtPick : (int)WarehouseDocType.Pick;
        public string Description { get; set; }
        public string LocationCode { get; set; }

        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }


        public bool Comment { get; set; }
        public int TakeCount { get; set; }
        public int PlaceCount { get; set; }
        public bool RequiresPlace { get; set; }

        /// <summary>
        /// Place lines count only when RequiresPlace is set: with TakeCount 3 and PlaceCount 3 this
        /// gives 6 when it is true and 3 when it is false.
        /// </summary>
        public int LinesToHandle => RequiresPlace ? TakeCount + PlaceCount : TakeCount;
        private int _lineCount = 0;
        /// <summary>
        /// A stored value is used only when it is above 0, so assigning 0 or a negative number
        /// makes the getter return LinesToHandle again.
        /// </summary>
        public int LineCount { get => _lineCount > 0 ? _lineCount : LinesToHandle; set => _lineCount = value;  }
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
