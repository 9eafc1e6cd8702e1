/*
 * Defines a Realm-persisted questionnaire question, keyed by Id and linked to its header by
 * QuestionnaireCode and LineNo. Enum settings are stored as ints and exposed through read-only
 * casting properties.
 */
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models.Questionnaires
{
    public class QuestionnaireLine : RealmObject, ISyncLocalModel
    {
        [PrimaryKey]
        public string Id { get; set; }
        public string QuestionnaireCode { get; set; }
        public int LineNo { get; set; }
        public string Caption { get; set; }
        /// <summary>
        /// Getter-only, so it is recomputed from IntQuestionType on each read. An int with no
        /// matching enum member casts to an unnamed value rather than throwing.
        /// </summary>
        public QuestionType QuestionType { get { return (QuestionType)IntQuestionType; } }
        /// <summary>
        /// The value actually persisted. A new line defaults to 0, so it reads as whichever
        /// QuestionType member equals 0.
        /// </summary>
        public int IntQuestionType { get; set; } = 0;
        public QuestionScope QuestionScope { get { return (QuestionScope)IntQuestionScope; } }
        public int IntQuestionScope { get; set; } = 0;
        public int IntNumberValidationType { get; set; } = 0;
        public NumberValidationType NumberValidationType { get { return (NumberValidationType)IntNumberValidationType; } }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public int MaxLength { get; set; } = 0;
        public string Regexp { get; set; }
        public string Options { get; set; }
        public bool Required { get; set; } = false;
        public string Placeholder { get; set; }
        public bool Modified { get; set; } = false;
        public string SyncId { get; set; }
        public int ServerEntryNo { get; set; } = 0;
    }
}
