/*
 * Holds a sales return header from NAV with customer data, assignment fields and line count. The
 * document type and questionnaire status are fixed.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Sales
{
    public class WHSSalesReturn : ISyncNavModel
    {
        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.SalesReturn;
        public string Description { get; set; }
        public bool Comment { get; set; }
        public string LocationCode { get; set; }
        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        /// <summary>
        /// Derived on each read from the text date and time; the result is nullable.
        /// </summary>
        public DateTimeOffset? AssignedOn => 
            NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public int LineCount { get; set; }
        public string QuestionnaireCode { get; set; }

        public int IntQuestionnaireStatus => 0;

        public string GetSingleNavId()
        {
            // The key is number and location joined by a colon, for example SR1:MAIN.
            return No + ":" + LocationCode;
        }
    }
}
