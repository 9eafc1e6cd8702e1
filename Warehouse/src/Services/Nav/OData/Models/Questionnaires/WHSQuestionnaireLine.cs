/*
 * Describes one questionnaire question with its type, scope and validation limits, all kept as raw
 * integers, numbers and text.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Questionnaires
{
    public class WHSQuestionnaireLine : ISyncNavModel
    {
        public string Id { get; set; }
        public string QuestionnaireCode { get; set; }
        public int LineNo { get; set; }
        public string Caption { get; set; }

        public int IntQuestionType { get; set; }

        public int IntQuestionScope { get; set; }

        public int IntNumberValidationType { get; set; }

        public decimal MinValue { get; set; }

        public decimal MaxValue { get; set; }

        public int MaxLength { get; set; }

        public string Regexp { get; set; }

        public string Options { get; set; }

        public bool Required { get; set; }

        public string Placeholder { get; set; }

        public string GetSingleNavId()
        {
            // An explicit Id wins. When it is null or empty, the key falls back to code and line,
            // so Q1 and 20 give Q1:20.
            return !string.IsNullOrEmpty(Id) ? Id : $"{QuestionnaireCode}:{LineNo}";
        }

    }
}
