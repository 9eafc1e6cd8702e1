/*
 * Holds a sales order header from NAV with customer, ship-to address, assignment data and line
 * count. The document type and questionnaire status are fixed by the class.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Sales
{
    public class WHSSalesOrder : ISyncNavModel
    {
        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.SalesOrder;
        public string Description { get; set; }
        public bool Comment { get; set; }
        public string LocationCode { get; set; }
        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        /// <summary>
        /// Built on each read from the NAV date and time text; the result may be null.
        /// </summary>
        public DateTimeOffset? AssignedOn => 
            NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string CustomerNo { get; set; }
        public string CustomerName { get; set; }
        public string ShipToAddress { get; set; }
        public string ShipToAddress2 { get; set; }
        public string ShipToCity { get; set; }
        public string ShipToPostCode { get; set; }
        public string ShipToCountryRegionCode { get; set; }
        public string ShipToCounty { get; set; }
        public int LineCount { get; set; }
        public string QuestionnaireCode { get; set; }

        /// <summary>
        /// Get-only, so incoming data cannot change it, and every instance reports 0.
        /// </summary>
        public int IntQuestionnaireStatus => 0;

        public string GetSingleNavId()
        {
            // Joins number and location with a colon, so SO1 at MAIN gives SO1:MAIN.
            return No + ":" + LocationCode;
        }
        
    }
}
