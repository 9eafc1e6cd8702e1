/*
 * Holds an outbound transfer header from NAV with destination code, name and address, assignment
 * data and line count. The document type and questionnaire status are fixed.
 */
using Warehouse.Models;
using Warehouse.Services.Nav.Base;
using System;

namespace Warehouse.Services.Nav.OData.Models.Transfers
{
    public class WHSOutboundTransferOrder : ISyncNavModel
    {
        public string No { get; set; }
        public int IntDocType => (int)WarehouseDocType.OutboundTransfer;
        public string Description { get; set; }
        public bool Comment { get; set; }
        public string LocationCode { get; set; }
        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }

        /// <summary>
        /// Built on each read from the NAV date and time strings; the result may be null.
        /// </summary>
        public DateTimeOffset? AssignedOn => NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string TransferToCode { get; set; }
        public string TransferToName { get; set; }
        public string TransferToAddress { get; set; }
        public string TransferToAddress2 { get; set; }
        public string TransferToCity { get; set; }
        public string TransferToPostCode { get; set; }
        public string TransferToCountryRegionCode { get; set; }
        public string TransferToCounty { get; set; }
        public int LineCount { get; set; }

        public string QuestionnaireCode { get; set; }

        /// <summary>
        /// A read-only constant 0, so no incoming value is kept.
        /// </summary>
        public int IntQuestionnaireStatus => 0;

        public string GetSingleNavId()
        {
            // Unlike the other headers, the key is the number alone, without the location.
            return No;
        }
    }
}
