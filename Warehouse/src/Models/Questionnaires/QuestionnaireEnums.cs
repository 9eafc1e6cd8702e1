/*
 * Enumerations for questionnaire questions: scope, numeric validation kind, answer type and a
 * header's completion status.
 */
namespace Warehouse.Models.Questionnaires
{
    public enum QuestionScope
    {
        Default,
        Tracking
    }

    public enum NumberValidationType
    {
        None,
        MinValue,
        MaxValue,
        Range
    }

    /// <summary>
    /// Same members in the same order as WHSQuestionType, so the implicit values line up (Text 0
    /// through Boolean 6).
    /// </summary>
    public enum QuestionType
    {
        Text,
        Decimal,
        Integer,
        Date,
        Time,
        Option,
        Boolean
    }

    public enum QuestionnaireStatus
    {
        Unknown,
        RequiredPending,
        Ok,
        RelatedRequiredPending
    }
}
