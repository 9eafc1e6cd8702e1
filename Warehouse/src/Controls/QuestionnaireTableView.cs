/*
 * Builds a form-style table with one cell per questionnaire line and binds each cell to the answer
 * view model for the same question Id. Setting Questions rebuilds every cell and then rebinds the
 * answers, while setting Answers only rebinds. The Cells dictionary, keyed by question Id, is
 * shared by the rebuild, the binding and focus moves: a cell's return key passes the next
 * question's Id to OnCellReturn, which focuses that cell. After binding, each answer gets a
 * command that recomputes the Errors and MissingAnswers flags, and those flags flow out to the
 * bound source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Warehouse.Controls.TableViewCells;
using Warehouse.Models.Questionnaires;
using Warehouse.ViewModels.Questionnaires;
using Xamarin.Forms;
using EntryCell = Warehouse.Controls.TableViewCells.EntryCell;
using SwitchCell = Warehouse.Controls.TableViewCells.SwitchCell;

namespace Warehouse.Controls
{
	public class QuestionnaireTableView : TableView
	{
		/// <summary>
		/// Any change of value, whether from a binding or the property setter, calls
		/// OnQuestionsUpdated, which rebuilds all cells.
		/// </summary>
		public static readonly BindableProperty QuestionsProperty =
			BindableProperty.Create(
				"Questions",
				typeof(List<QuestionnaireLine>),
				typeof(QuestionnaireTableView),
				defaultValue: default(List<QuestionnaireLine>),
				propertyChanged: OnQuestionsUpdated
			);

		public List<QuestionnaireLine> Questions
		{
			get => (List<QuestionnaireLine>)GetValue(QuestionsProperty);
			set
			{
				// Equals on lists compares references, so a list changed in place and reassigned
				// as the same instance is skipped and does not rebuild.
				if (Equals(Questions, value)) return;
				SetValue(QuestionsProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// A change calls OnAnswersUpdated, which rebinds the existing cells without rebuilding
		/// them.
		/// </summary>
		public static readonly BindableProperty AnswersProperty =
			BindableProperty.Create(
				"Answers",
				typeof(List<QuestionAnswerViewModel>),
				typeof(QuestionnaireTableView),
				defaultValue: null,
				propertyChanged: OnAnswersUpdated
			);

		public List<QuestionAnswerViewModel> Answers
		{
			get => (List<QuestionAnswerViewModel>)GetValue(AnswersProperty);
			set
			{
				if (Equals(Answers, value)) return;
				SetValue(AnswersProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// OneWayToSource: the control computes this flag in UpdateQuestionnaireStatus and pushes
		/// it to the bound source. It is true when any answer reports an error.
		/// </summary>
		public static readonly BindableProperty ErrorsProperty =
			BindableProperty.Create(
				"Errors",
				typeof(bool),
				typeof(QuestionnaireTableView),
				defaultValue: false,
				defaultBindingMode: BindingMode.OneWayToSource
			);

		public bool Errors
		{
			get => (bool)GetValue(ErrorsProperty);
			set
			{
				if (Errors == value) return;
				SetValue(ErrorsProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Pushed to the bound source by UpdateQuestionnaireStatus; true when any required question
		/// has an empty answer.
		/// </summary>
		public static readonly BindableProperty MissingAnswersProperty =
			BindableProperty.Create(
				"MissingAnswers",
				typeof(bool),
				typeof(QuestionnaireTableView),
				defaultValue: false,
				defaultBindingMode: BindingMode.OneWayToSource
			);

		public bool MissingAnswers
		{
			get => (bool)GetValue(MissingAnswersProperty);
			set
			{
				if (MissingAnswers == value) return;
				SetValue(MissingAnswersProperty, value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Maps each question Id to its cell. It is replaced with a new dictionary on each rebuild,
		/// so its entries match the cells in the current Root.
		/// </summary>
		private Dictionary<string, CustomCell> cells;
		public Dictionary<string, CustomCell> Cells
		{
			get => cells;
			private set
			{
				if (Equals(Cells, value)) return;
				cells = value;
				OnPropertyChanged();
			}
		}

		private ICommand onCellReturnCommand;
		public ICommand OnCellReturnCommand
		{
			get => onCellReturnCommand;
			set
			{
				if (Equals(onCellReturnCommand, value)) return;
				onCellReturnCommand = value;
				OnPropertyChanged();
			}
		}

		private ICommand onAnswerUpdatedCommand;
		public ICommand OnAnswerUpdatedCommand
		{
			get => onAnswerUpdatedCommand;
			set
			{
				if (Equals(onAnswerUpdatedCommand, value)) return;
				onAnswerUpdatedCommand = value;
				OnPropertyChanged();
			}
		}

		public QuestionnaireTableView()
		{
			Intent = TableIntent.Form;
			Cells = new Dictionary<string, CustomCell>();
			// Both commands are created before UpdateQuestions runs, so the cells it builds
			// capture non-null commands.
			OnCellReturnCommand = new Command<object>(OnCellReturn);
			OnAnswerUpdatedCommand = new Command<QuestionAnswerViewModel>(OnAnswerUpdated);
			// No Questions exist yet at construction, so this call only hides the table.
			UpdateQuestions();
		}

		public void UpdateQuestions()
		{
			if (Questions == null)
			{
				IsVisible = false;
				return;
			}

			// A fresh dictionary drops the cells of the previous question list and keeps Add below
			// from colliding with old keys.
			Cells = new Dictionary<string, CustomCell>();

			TableSection section = new TableSection();
			int questionsCount = Questions.Count();
			for (var i = 0; i < questionsCount; i++)
			{
				// Each cell gets the following question's Id as its return target, and the last
				// cell gets null. For questions A, B and C, the targets are B, C and null.
				string nextQuestionId = (i < questionsCount - 1) ? Questions[i + 1].Id : null;
				AddQuestion(section, Questions[i], nextQuestionId);
			}
			TableRoot root = new TableRoot { section };

			Root = root;

			IsVisible = true;

			// Runs after the cells exist, so an Answers list set before Questions is applied here.
			BindAnswersToQuestions();
		}

		private void AddQuestion(TableSection section, QuestionnaireLine question, string nextQuestionId)
		{
			CustomCell cell;
			switch (question.QuestionType)
			{
				case QuestionType.Text:
					cell = CreateTextCell(question, nextQuestionId);
					break;
				case QuestionType.Decimal:
					cell = CreateDecimalCell(question, nextQuestionId);
					break;
				case QuestionType.Integer:
					cell = CreateIntegerCell(question, nextQuestionId);
					break;
				case QuestionType.Date:
					cell = CreateDatePickerCell(question, nextQuestionId);
					break;
				case QuestionType.Time:
					cell = CreateTimePickerCell(question, nextQuestionId);
					break;
				case QuestionType.Option:
					cell = CreatePickerCell(question, nextQuestionId);
					break;
				case QuestionType.Boolean:
					cell = CreateSwitchCell(question);
					break;
				default:
					// A question type with no case here throws and stops the rebuild.
					throw new Exception("Unknown Question Type");
			}
			// These paths resolve against the cell's BindingContext. BindAnswersToQuestions later
			// sets that context to the matching answer view model.
			cell.SetBinding(CustomCell.ErrorProperty, nameof(QuestionAnswerViewModel.Error));
			cell.SetBinding(CustomCell.RequiredProperty, nameof(QuestionAnswerViewModel.Required));

			// Dictionary.Add throws if two questions share an Id.
			Cells.Add(question.Id, cell);

			section.Add(cell);
		}

		private EntryCell CreateTextCell(QuestionnaireLine question, string nextQuestionId)
		{
			string placeHolder = question.Placeholder;
			if (string.IsNullOrWhiteSpace(placeHolder))
				placeHolder = "-";
			// A MaxLength of zero or less means no limit and maps to Int32.MaxValue. The last cell
			// shows Send instead of Next on its return key.
			var cell = new EntryCell
			{
				Label = question.Caption,
				MaxLength = question.MaxLength > 0 ? question.MaxLength : Int32.MaxValue,
				Placeholder = placeHolder,
				ReturnType = nextQuestionId != null ? ReturnType.Next : ReturnType.Send,
				ReturnCommand = OnCellReturnCommand,
				ReturnCommandParameter = nextQuestionId
			};
			cell.SetBinding(EntryCell.TextProperty, nameof(QuestionAnswerViewModel.TextValue));

			return cell;
		}

		private NumericCell CreateDecimalCell(QuestionnaireLine question, string nextQuestionId)
		{
			string placeHolder = question.Placeholder;
			if (string.IsNullOrWhiteSpace(placeHolder))
				placeHolder = "0.00";
			var cell = new NumericCell
			{
				Label = question.Caption,
				Placeholder = placeHolder,
				ReturnType = nextQuestionId != null ? ReturnType.Next : ReturnType.Send,
				ReturnCommand = OnCellReturnCommand,
				ReturnCommandParameter = nextQuestionId
			};
			cell.SetBinding(NumericCell.NumberProperty, nameof(QuestionAnswerViewModel.NumericValue));

			return cell;
		}

		private NumericCell CreateIntegerCell(QuestionnaireLine question, string nextQuestionId)
		{
			string placeHolder = question.Placeholder;
			if (string.IsNullOrWhiteSpace(placeHolder))
				placeHolder = "0";
			var cell = new NumericCell
			{
				Label = question.Caption,
				Placeholder = placeHolder,
				ReturnType = nextQuestionId != null ? ReturnType.Next : ReturnType.Send,
				ReturnCommand = OnCellReturnCommand,
				ReturnCommandParameter = nextQuestionId
			};
			cell.SetBinding(NumericCell.NumberProperty, nameof(QuestionAnswerViewModel.NumericValue));

			return cell;
		}

		private PickerCell CreatePickerCell(QuestionnaireLine question, string nextQuestionId)
		{
			string placeHolder = question.Placeholder;
			if (string.IsNullOrWhiteSpace(placeHolder))
				placeHolder = "-";

			// Options is a comma-separated string, so "Red, Green" becomes ["Red", "Green"]. A
			// null Options leaves ItemsSource null. Unlike the entry cells, no ReturnType is set
			// here.
			List<string> options = question.Options?.Split(',').Select((op) => op.Trim()).ToList();

			var cell = new PickerCell
			{
				Label = question.Caption,
				Placeholder = placeHolder,
				ItemsSource = options,
				ReturnCommand = OnCellReturnCommand,
				ReturnCommandParameter = nextQuestionId
			};
			cell.SetBinding(PickerCell.SelectedItemProperty, nameof(QuestionAnswerViewModel.TextValue));

			return cell;
		}

		/// <summary>
		/// Unlike the other cells, it gets no return command and no next-question Id.
		/// </summary>
		private SwitchCell CreateSwitchCell(QuestionnaireLine question)
		{
			var cell = new SwitchCell { Label = question.Caption };
			cell.SetBinding(SwitchCell.OnProperty, nameof(QuestionAnswerViewModel.BooleanValue));

			return cell;
		}

		private DatePickerCell CreateDatePickerCell(QuestionnaireLine question, string nextQuestionId)
		{
			// The date 9999-09-09 is formatted with the current culture's short date pattern and
			// its digits are masked, giving a placeholder in that culture's shape. For example,
			// "9/9/9999" becomes "_/_/____" and "09.09.9999" becomes "__.__.____".
			var date = new DateTime(9999, 9, 9);
			var datePh = $"{date:d}".Replace("9", "_").Replace("0", "_");
			string placeHolder = question.Placeholder;
			if (string.IsNullOrWhiteSpace(placeHolder))
				placeHolder = datePh;
			var cell = new DatePickerCell
			{
				Label = question.Caption,
				Placeholder = placeHolder,
				ReturnType = nextQuestionId != null ? ReturnType.Next : ReturnType.Done,
				ReturnCommand = OnCellReturnCommand,
				ReturnCommandParameter = nextQuestionId
			};
			cell.SetBinding(DatePickerCell.DateProperty, nameof(QuestionAnswerViewModel.DateValue));

			return cell;
		}

		private TimePickerCell CreateTimePickerCell(QuestionnaireLine question, string nextQuestionId)
		{
			// The same masking uses the short time pattern, so "9:09 AM" becomes "_:__ AM".
			// Replacing "0" covers zero-padded minutes.
			var time = new DateTime(9999, 9, 9, 9, 9, 9);
			var timePh = $"{time:t}".Replace("9", "_").Replace("0", "_");
			string placeHolder = question.Placeholder;
			if (string.IsNullOrWhiteSpace(placeHolder))
				placeHolder = timePh;
			var cell = new TimePickerCell
			{
				Label = question.Caption,
				Placeholder = placeHolder,
				ReturnType = nextQuestionId != null ? ReturnType.Next : ReturnType.Done,
				ReturnCommand = OnCellReturnCommand,
				ReturnCommandParameter = nextQuestionId
			};
			cell.SetBinding(TimePickerCell.TimeProperty, nameof(QuestionAnswerViewModel.TimeValue));

			return cell;
		}

		/// <summary>
		/// Sets each cell's BindingContext to the answer whose Question.Id equals the cell's key.
		/// The context is null when Answers is null or has no match. It then hooks every answer's
		/// ValueUpdatedCommand and recomputes the status flags.
		/// </summary>
		private void BindAnswersToQuestions()
		{
			if (Cells == null) return;

			foreach (var cell in Cells)
			{
				var answer = Answers?.FirstOrDefault(ans => ans.Question.Id == cell.Key);
				cell.Value.BindingContext = answer;
			}

			// Status is only computed when Answers exists, because UpdateQuestionnaireStatus
			// iterates it directly.
			if (Answers == null) return;

			foreach (QuestionAnswerViewModel answer in Answers)
			{
				answer.ValueUpdatedCommand = OnAnswerUpdatedCommand;
			}

			UpdateQuestionnaireStatus();
		}

		private static void OnQuestionsUpdated(BindableObject bindable, object oldValue, object newValue)
		{
			QuestionnaireTableView questionnaire = bindable as QuestionnaireTableView;
			if (questionnaire == null) return;
			questionnaire.UpdateQuestions();
		}

		private static void OnAnswersUpdated(BindableObject bindable, object oldValue, object newValue)
		{
			QuestionnaireTableView questionnaire = bindable as QuestionnaireTableView;
			if (questionnaire == null) return;
			questionnaire.BindAnswersToQuestions();
		}

		/// <summary>
		/// param is the next question Id set as the ReturnCommandParameter. A null value, as from
		/// the last cell, or an Id not in Cells does nothing.
		/// </summary>
		private void OnCellReturn(object param = null)
		{
			var questionId = param as string;
			if (questionId != null && Cells.ContainsKey(questionId))
			{
				Cells[questionId].Focus();
			}
		}

		/// <summary>
		/// ORs every answer into two flags. For example, answers with Error false and true give
		/// Errors true, and a required question whose Answer.IsEmpty is true sets MissingAnswers.
		/// Assigning through the properties pushes the values to their OneWayToSource bindings.
		/// </summary>
		private void UpdateQuestionnaireStatus()
		{
			bool errors = false;
			bool missingAnswers = false;
			foreach (QuestionAnswerViewModel qa in Answers)
			{
				errors = errors || qa.Error;
				missingAnswers = missingAnswers || (qa.Question.Required && qa.Answer.IsEmpty);
			}
			Errors = errors;
			MissingAnswers = missingAnswers;
		}

		/// <summary>
		/// Runs when an answer invokes its ValueUpdatedCommand, so the flags are recomputed after
		/// each edit.
		/// </summary>
		private void OnAnswerUpdated(QuestionAnswerViewModel qa)
		{
			UpdateQuestionnaireStatus();
		}
	}
}
