/*
 * Stores one answer to a questionnaire question, tied to a document by type, number and line, and
 * optionally to a lot or serial number. The two enum properties read and write the int columns
 * IntDocType and IntQuestionType, and raise change notices only when the value really changes.
 * Modified, SyncId and ServerEntryNo carry the sync state required by ISyncLocalModel.
 */
using System;
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models.Questionnaires
{
    /// <summary>
    /// Collection of the sended answers
    /// </summary>
    public class QuestionnaireAnswer : RealmObject, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }

        [Indexed]
        public string QuestionnaireCode { get; set; } // is always a Parent ID

        /// <summary>
        /// Server Linenumber (should increase by 10000 for each new Questionnaire Entry attached to this Document with the same Questionnaire Code)
        /// </summary>
        public int QuestionnaireLineNo { get; set; }

        public string QuestionnaireLineId { get; set; }

        public string Question { get; set; }

        public WarehouseDocType DocType
        {
            // The cast takes the stored int as is, so a number with no matching member still comes
            // back as that number.
            get => (WarehouseDocType)IntDocType;
            set
            {
                // Returning early on an equal value avoids a write and a redundant change notice.
                if (DocType == value)
                    return;
                IntDocType = (int)value;
                RaisePropertyChanged(nameof(DocType));
            }
        }

        public int IntDocType { get; set; }

        [Indexed]
        public string DocumentNo { get; set; }

        [Indexed]
        public int DocumentLineNo { get; set; }

        public string LocationCode { get; set; }

        public QuestionType QuestionType
        {
            get => (QuestionType)IntQuestionType;
            set
            {
                if (QuestionType == value)
                    return;
                IntQuestionType = (int)value;
                // IsEmpty also depends on the question type, so it is notified here as well.
                RaisePropertyChanged(nameof(IsEmpty));
                RaisePropertyChanged(nameof(QuestionType));
            }
        }

        public int IntQuestionType { get; set; }

        public string Answer { get; set; }

        public decimal NumericValue { get; set; }

        public DateTimeOffset? DateValue { get; set; }

        public DateTimeOffset? TimeValue { get; set; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||. For example, a Boolean question with Answer "x" and
        /// NumericValue 0 counts as empty, and a null Answer is empty for any type.
        /// </summary>
        public bool IsEmpty => string.IsNullOrEmpty(Answer) ||
                               QuestionType == QuestionType.Boolean && NumericValue == 0m;

        public string LotNo { get; set; }

        public string SerialNo { get; set; }

        public bool Modified { get; set; }

        public string SyncId { get; set; }

        public int ServerEntryNo { get; set; }
    }
}
