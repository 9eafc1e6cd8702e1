/*
 * Returned when the questionnaire page closes: whether it was completed, whether to send, and
 * whether to post the document.
 */
namespace Warehouse.ViewModels.Questionnaires
{
	public class QuestionnaireResult
	{
		public bool QuestionnarieCompleted { get; set; }
		public bool SendToServer { get; set; }
		public bool PostDocument { get; set; }
	}
}
