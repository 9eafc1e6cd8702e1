/*
 * Server question types with explicit values 0–6, in the same order as QuestionType.
 */
namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public enum WHSQuestionType {
        Text = 0,
        Decimal = 1,
        Integer = 2,
        Date = 3,
        Time = 4,
        Option = 5,
        Boolean = 6,
    }
}
