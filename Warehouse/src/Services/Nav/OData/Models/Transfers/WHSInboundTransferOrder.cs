/*
 * Holds one inbound transfer order header as settable properties plus a few members computed on
 * each read: a fixed document type, an assignment timestamp built from two strings, and a
 * questionnaire status. GetSingleNavId returns No, so two instances with equal No share one
 * identifier.
 */
using System;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Transfers
{
    public class WHSInboundTransferOrder : ISyncNavModel
    {
        public string No { get; set; }
        /// <summary>
        /// Always InboundTransfer; unlike the pick, put-away and movement models there is no
        /// IntType to switch it.
        /// </summary>
        public int IntDocType => (int)WarehouseDocType.InboundTransfer;
        public string Description { get; set; }
        public bool Comment { get; set; }

        public string LocationCode { get; set; }
        public string AssignedUserId { get; set; }
        public string AssignmentDate { get; set; }
        public string AssignmentTime { get; set; }
        /// <summary>
        /// Recomputed from AssignmentDate and AssignmentTime on every read through
        /// NavTypeHelper.CombineNavDateTime, so changing either string changes this value.
        /// </summary>
        public DateTimeOffset? AssignedOn => NavTypeHelper.CombineNavDateTime(AssignmentDate, AssignmentTime);

        public string TransferFromCode { get; set; }
        public string TransferFromName { get; set; }
        public string TransferFromAddress { get; set; }
        public string TransferFromAddress2 { get; set; }
        public string TransferFromCity { get; set; }
        public string TransferFromPostCode { get; set; }
        public string TransferFromCountryRegionCode { get; set; }
        public string TransferFromCounty { get; set; }

        public int LineCount { get; set; }

        public string QuestionnaireCode { get; set; }
        /// <summary>
        /// A constant 0 whatever QuestionnaireCode holds.
        /// </summary>
        public int IntQuestionnaireStatus => 0;
        public string GetSingleNavId()
        {
            return No;
        }
    }
}
