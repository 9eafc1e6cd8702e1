/*
 * Questionnaire page for a document: Init uses the document's questionnaire code to load the
 * questionnaire header, its lines and one answer view model per question through
 * QuestionnaireHelper. The send command stays disabled while MissingAnswers or Errors is set.
 * OnSendToServer asks for confirmation and then closes the page with a QuestionnaireResult that
 * tells the caller whether to send and whether to post the document.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;
using Command = Xamarin.Forms.Command;

namespace Warehouse.ViewModels.Questionnaires
{
    public class DocumentQuestionnaireViewModel : WarehouseBaseViewModel
    {
	    private IDocumentHeader _documentHeader;
	    private QuestionnaireHeader _questionnaire;
	    private List<QuestionnaireLine> _questionLines;
	    private List<QuestionAnswerViewModel> _answers;
	    private ICommand _sendToServerCommand;
	    private bool _missingAnswers;
	    private bool _errors;

		public IDocumentHeader DocumentHeader
	    {
		    get { return _documentHeader; }
		    set
		    {
			    if (Equals(_documentHeader, value)) return;
			    _documentHeader = value;
                RaisePropertyChanged();
		    }
	    }

	    public QuestionnaireHeader Questionnaire
	    {
		    get { return _questionnaire; }
		    set
		    {
			    if (Equals(_questionnaire, value)) return;
			    _questionnaire = value;
                RaisePropertyChanged();
		    }
	    }

	    public List<QuestionnaireLine> QuestionnaireLines
	    {
		    get { return _questionLines; }
		    set
		    {
			    if (Equals(QuestionnaireLines, value)) return;
			    _questionLines = value;
                RaisePropertyChanged();
		    }
	    }

	    public List<QuestionAnswerViewModel> QuestionAnswers
	    {
		    get { return _answers; }
		    set
		    {
			    if (Equals(QuestionAnswers, value)) return;
			    _answers = value;
                RaisePropertyChanged();
		    }
	    }

		public bool Errors
		{
			get { return _errors; }
			set
			{
				// Both flags feed the send command's can-execute check, so each change makes the
				// command re-evaluate; the cast needs SendToServerCommand to be a Xamarin Forms
				// Command, which is what the constructor creates.
				if (_errors == value)
					return;
				_errors = value;
				RaisePropertyChanged();
				((Command)SendToServerCommand).ChangeCanExecute();
			}
		}

		public bool MissingAnswers
		{
			get { return _missingAnswers; }
			set
			{
				if (_missingAnswers == value)
					return;
				_missingAnswers = value;
				RaisePropertyChanged();
				((Command)SendToServerCommand).ChangeCanExecute();
			}
		}

		public ICommand SendToServerCommand
		{
			get { return _sendToServerCommand; }
			set
			{
				if (Equals(_sendToServerCommand, value)) return;
				_sendToServerCommand = value;
				RaisePropertyChanged();
			}
		}

	    public DocumentQuestionnaireViewModel()
		{
			// The button is enabled only when no answer is missing and no error is flagged; for
			// example, MissingAnswers false with Errors true keeps it disabled.
			SendToServerCommand = new Command(() => { OnSendToServer(); }, () => !MissingAnswers && !Errors);
		}

	    public override void Init(object initData)
	    {
		    // Init data that is not an IDocumentHeader leaves DocumentHeader null, and the
		    // questionnaire code passed to the helper is then null.
		    DocumentHeader = initData as IDocumentHeader;
		    
		    var questionnaireCode = DocumentHeader?.QuestionnaireCode;
		    var helper = new Helpers.QuestionnaireHelper();
		    Questionnaire = helper.GetHeader(questionnaireCode);
		    QuestionnaireLines = helper.GetQuestionnaireLines(questionnaireCode);
		    QuestionAnswers = helper.GetQuestionAnswerViewModels(questionnaireCode, DocumentHeader);
	    }

	    public async Task OnSendToServer()
	    {
		    var confirmResult = await ConfirmSend();

		    // Declining the confirmation keeps the page open and returns nothing to the caller.
		    if (!confirmResult.sendDocument)
			    return;
		    
		    // SendToServer is always true at this point; PostDocument carries the confirmation's
		    // choice to finish after sending.
		    var result = new QuestionnaireResult
		    {
			    QuestionnarieCompleted = true,
			    SendToServer = confirmResult.sendDocument,
			    PostDocument = confirmResult.finishAfterSend
		    };

		    await CoreMethods.PopPageModel(result);
	    }
    }
}
