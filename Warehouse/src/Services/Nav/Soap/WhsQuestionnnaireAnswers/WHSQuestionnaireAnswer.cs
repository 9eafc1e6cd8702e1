/*
 * Holds one questionnaire answer as exchanged with the whsquestionnaireanswer page and builds it
 * from a local QuestionnaireAnswer. The constructor splits the local document type into three
 * server fields and reduces the date and time values to their local date and local time of day. It
 * also copies the local id into EntryNoGuid. ServerEntryNo ties the record to its server row, and
 * both IsInNAV and GetSingleNavId read it.
 */
using System;
using System.Xml.Serialization;

using Newtonsoft.Json;

using Warehouse.Models.Questionnaires;
using Warehouse.Services.Nav.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class WHSQuestionnaireAnswer : ISyncNavModel
    {
        public string Key { get; set; }
        public int ServerEntryNo { get; set; }
        public string QuestionnaireCode { get; set; }

        public int QuestionnaireLineNo { get; set; }
        public string QuestionnaireLineId { get; set; }
        public int IntDocType { get; set; }
        public string DocumentNo { get; set; }
        public int DocumentLineNo { get; set; }
        public string LocationCode { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
        public decimal NumericValue { get; set; }

        /// <summary>
        /// With DataType date, XmlSerializer writes only the date part. An unset DateValue is
        /// written as the default minimum value.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime DateValue { get; set; }

        /// <summary>
        /// With DataType time, only the time of day is written, so the date that the constructor
        /// attaches from DateTime.Today is not sent.
        /// </summary>
        [XmlElement(DataType = "time")]
        public DateTime TimeValue { get; set; }

        public string EntryNoGuid { get; set; }
        public int SublineNo { get; set; }
        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        public string BinCode { get; set; }

        /// <summary>
        /// JsonIgnore removes these four properties from Newtonsoft JSON output only. XmlSerializer
        /// does not read that attribute and still writes them as elements.
        /// </summary>
        [JsonIgnore]
        public WHSRBDocumentType DocumentType { get; set; }

        [JsonIgnore]
        public WHSRBSubtype SourceDocumentSubtype { get; set; }

        [JsonIgnore]
        public WHSRBActivityType SourceActivityType { get; set; }
        [JsonIgnore]
        public WHSQuestionType Type { get; set; }

        /// <summary>
        /// XmlIgnore keeps this property out of XML. A ServerEntryNo of 0 or less reads as not yet
        /// stored on the server.
        /// </summary>
        [XmlIgnore]
        public bool IsInNAV => ServerEntryNo > 0;

        public WHSQuestionnaireAnswer() { }
        public WHSQuestionnaireAnswer(QuestionnaireAnswer answer)
        {
            QuestionnaireCode = answer.QuestionnaireCode;
            QuestionnaireLineNo = answer.QuestionnaireLineNo;
            QuestionnaireLineId = answer.QuestionnaireLineId;
            IntDocType = answer.IntDocType;
            // answer.DocType is mapped three ways through ServicesHelper. The enum casts accept
            // any int returned, with no check that it is a defined member.
            DocumentType = (WHSRBDocumentType)ServicesHelper.GetBcDocType(answer.DocType);
            SourceDocumentSubtype = (WHSRBSubtype)ServicesHelper.GetBcDocSubtype(answer.DocType);
            SourceActivityType = (WHSRBActivityType)ServicesHelper.GetBcDocActivityType(answer.DocType);
            Type = (WHSQuestionType)answer.QuestionType;
            DocumentNo = answer.DocumentNo;
            DocumentLineNo = answer.DocumentLineNo;
            LotNo = answer.LotNo;
            SerialNo = answer.SerialNo;
            LocationCode = answer.LocationCode;
            Question = answer.Question;
            Answer = answer.Answer;
            // NumericValue is converted to decimal, so a value outside decimal's range throws an
            // OverflowException here.
            NumericValue = Convert.ToDecimal(answer.NumericValue);

            // A present value is shifted to local time before its date is taken. For example,
            // 23:30 UTC seen at UTC+2 becomes 01:30 and yields the next day. A null value leaves
            // DateValue at its default.
            if (answer.DateValue != null)
                DateValue = answer.DateValue.Value.LocalDateTime.Date;

            // Only the local time of day is kept. It is added to today's date, and only the time
            // part is serialized.
            if (answer.TimeValue != null)
                TimeValue = DateTime.Today.Add(answer.TimeValue.Value.LocalDateTime.TimeOfDay);

            // Copying ServerEntryNo means an answer that already has a server entry produces a
            // record whose IsInNAV is true.
            EntryNoGuid = answer.Id;
            ServerEntryNo = answer.ServerEntryNo;
        }

        /// <summary>
        /// Returns the entry number as text. For example, 42 gives "42", and an unassigned entry
        /// number of 0 gives "0".
        /// </summary>
        public string GetSingleNavId() => ServerEntryNo.ToString();
    }
}
