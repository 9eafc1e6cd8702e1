/*
 * Wraps one questionnaire question and its stored answer for binding, exposing the answer as text,
 * number, date, time or yes/no values. Setting Answer only loads these values. Setting a value
 * validates it against the question; when valid, it writes the value into the Realm answer (adding
 * the answer on first write), marks the source document and line modified, recomputes their
 * questionnaire status when needed, and runs ValueUpdatedCommand. The value fields change before
 * validation, so an invalid entry stays visible but is not stored, and Error and ErrorMessage
 * describe it.
 */
using System;
using System.Windows.Input;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Questionnaires
{
	public class QuestionAnswerViewModel : BindableObject
	{
		/// <summary>
		/// The default binding mode is OneWayToSource; OnAnswerUpdated runs whatever command this
		/// holds after each stored change or change of Error.
		/// </summary>
		public static readonly BindableProperty ValueUpdatedCommandProperty =
			BindableProperty.Create(nameof(ValueUpdatedCommand), typeof(ICommand), typeof(QuestionAnswerViewModel), null, BindingMode.OneWayToSource);

		private QuestionnaireLine _question;
		private IDocumentHeader _documentHeader;
		private IDocumentLine _documentLine;
		private QuestionnaireAnswer _answer;
		private string _textValue;
		private decimal _numericValue;
		private TimeSpan? _timeValue;
		private DateTime? _dateValue;
		private bool _booleanValue;
        private bool _error;
        private string _errorMessage;

        public QuestionnaireLine Question
        {
	        get { return _question; }
	        set
	        {
		        if (Equals(_question, value)) return;
		        _question = value;
		        // Required is derived from Question, so it is announced whenever the question
		        // changes.
		        OnPropertyChanged(nameof(Required));
		        OnPropertyChanged();
	        }
        }

		public IDocumentHeader DocumentHeader
		{
			get { return _documentHeader; }
			set
			{
				if (Equals(_documentHeader, value)) return;
				_documentHeader = value;
				OnPropertyChanged();
			}
		}

		public IDocumentLine DocumentLine
		{
			get { return _documentLine; }
			set
			{
				if (Equals(_documentLine, value)) return;
				_documentLine = value;
				OnPropertyChanged();
			}
		}

		public ICommand ValueUpdatedCommand
		{ 
			get { return (ICommand)GetValue(ValueUpdatedCommandProperty); }
			set
			{
				if (Equals(ValueUpdatedCommand, value))
					return;
				SetValue(ValueUpdatedCommandProperty, value);
				OnPropertyChanged();
			}
		}

        public QuestionnaireAnswer Answer
		{
			get { return _answer; }
			set
			{
				if (Equals(_answer, value)) return;
				// SetAnswer fills the backing fields directly, so loading an answer neither
				// validates nor writes to Realm; all five value properties are announced because
				// any of them may have changed.
				SetAnswer(value);
				OnPropertyChanged(nameof(TextValue));
				OnPropertyChanged(nameof(NumericValue));
				OnPropertyChanged(nameof(TimeValue));
				OnPropertyChanged(nameof(DateValue));
				OnPropertyChanged(nameof(BooleanValue));
				OnPropertyChanged();
			}
		}

		public string TextValue
		{
			get { return _textValue; }
			set 
			{
				if (string.Equals(_textValue, value))
					return;
				SetTextValue(value);
				OnPropertyChanged();
			}
		}

		public decimal NumericValue
		{
			get { return _numericValue; }
			set 
			{
				if (Equals(_numericValue, value))
					return;
				SetNumericValue(value);
				OnPropertyChanged();
			}
		}

		public TimeSpan? TimeValue
		{
			get { return _timeValue; }
			set 
			{
				if (Equals(TimeValue, value))
					return;
				SetTimeValue(value);
				OnPropertyChanged();
			}
		}

		public DateTime? DateValue
		{
			get { return _dateValue; }
			set 
			{
				if (Equals(DateValue, value))
					return;
				SetDateValue(value);
				OnPropertyChanged();
			}
		}

		public bool BooleanValue
		{
			get { return _booleanValue; }
			set 
			{
				if (_booleanValue == value)
					return;
				SetBooleanValue(value);
				OnPropertyChanged();
			}
		}

		public bool Required => Question?.Required ?? false;

		public bool Error
		{
			get { return _error; }
			set
			{
				if (_error == value)
					return;
				_error = value;
				OnPropertyChanged();
				// An invalid value is not stored, but the page is told of the error all the same.
				OnAnswerUpdated();
			}
		}
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				if (string.Equals(_errorMessage, value))
					return;
				_errorMessage = value;
				OnPropertyChanged();
			}
		}

		public QuestionAnswerViewModel(QuestionnaireLine question, QuestionnaireAnswer answer)
		{
			Question = question;
			Answer = answer;
		}

		/// <summary>
		/// Header and line are set after the answer is loaded; they matter only for later edits,
		/// which mark them modified and update their questionnaire status.
		/// </summary>
		public QuestionAnswerViewModel(QuestionnaireLine question, QuestionnaireAnswer answer, IDocumentHeader doc, IDocumentLine line)
			: this(question, answer)
		{
			DocumentHeader = doc;
			DocumentLine = line;
		}

		/// <summary>
		/// Maps the stored answer onto the typed fields: a null answer gives null text, zero, no
		/// date or time and false; the date keeps only its day, the time keeps only its time of
		/// day, and the boolean is true only when NumericValue is exactly 1.
		/// </summary>
		private void SetAnswer(QuestionnaireAnswer answer)
		{
			_answer = answer;
			_textValue = answer?.Answer;
			_numericValue = answer?.NumericValue ?? 0;
			_dateValue = answer?.DateValue?.Date;
			_timeValue = answer?.TimeValue?.TimeOfDay;
			_booleanValue = answer != null && (answer.NumericValue == 1);
		}

        private void SetTextValue(string value)
        {
	        // Null text becomes an empty string, which also keeps IsValidText from reading the
	        // length of null.
	        if (value == null)
		        value = "";
			// Status must be recomputed when text first appears in an empty stored answer or when
			// the text is cleared; for example, stored "" with new "abc" gives true, and stored
			// "x" with new "y" gives false.
			var requiredStatusUpdated = (string.IsNullOrEmpty(Answer?.Answer) && !string.IsNullOrEmpty(value)) || 
			            (string.IsNullOrEmpty(value));

			// The field is set before the checks so the entry stays shown even when it is invalid
			// or cannot be stored.
			_textValue = value;
            
            if (Answer == null || Question == null)
                return;

            // A valid value also resets Error to false.
            Error = !IsValidText(value, out string errorMessage);
            if (Error)
            {
                ErrorMessage = errorMessage;
                return;
            }

			// The first valid edit adds the answer to Realm, and later edits change the stored
			// object in place; each setter writes its own kind of value and clears the other typed
			// columns, while the text column always gets a readable form.
			var realm = Realm.GetInstance(App.RealmConfig);
			realm.Write(() =>
			{
				if (!Answer.IsManaged)
				{
					realm.Add(Answer);
				}
				UpdateAnswerCommonFields();
			    Answer.Answer = value;
			    Answer.NumericValue = 0;
			    Answer.DateValue = null;
			    Answer.TimeValue = null;
			});
			UpdateSourceDocumentAndOrLine(requiredStatusUpdated);
			OnAnswerUpdated();
        }

        private void SetNumericValue(decimal value)
        {
			// For numbers the status is recomputed only when the answer has not been stored yet; a
			// null Answer gives false.
			var requiredStatusUpdated = Answer?.IsManaged == false;
	        _numericValue = value;

			if (Answer == null || Question == null)
                return;

            Error = !IsValidNumber(value, out string errorMessage);
            if (Error)
            {
                ErrorMessage = errorMessage;
                return;
            }

			var realm = Realm.GetInstance(App.RealmConfig);
			realm.Write(() =>
			{
				if (!Answer.IsManaged)
				{
					realm.Add(Answer);
				}
				UpdateAnswerCommonFields();
			    // The text column mirrors the number in its default string form under the current
			    // culture, so 12.5 may appear as "12.5" or "12,5".
			    Answer.Answer = $"{value}";
			    Answer.NumericValue = value;
			    Answer.DateValue = null;
			    Answer.TimeValue = null;
			});
			UpdateSourceDocumentAndOrLine(requiredStatusUpdated);
			OnAnswerUpdated();
        }

        private void SetDateValue(DateTime? value)
        {
			// Status is recomputed only when the date goes from empty to set or from set to empty.
			var requiredStatusUpdated = (_dateValue == null && value != null) || (_dateValue != null && value == null);
			_dateValue = value;
            
            if (Answer == null || Question == null)
                return;
            Error = !IsValidDate(value, out string errorMessage);
            if (Error)
            {
                ErrorMessage = errorMessage;
                return;
            }
			var realm = Realm.GetInstance(App.RealmConfig);
			realm.Write(() =>
			{
				if (!Answer.IsManaged)
				{
					realm.Add(Answer);
				}
				UpdateAnswerCommonFields();
			    // The text column gets the short date pattern, and NumericValue gets the date's
			    // tick count as seconds, that is, seconds since the start of year 1.
			    Answer.Answer = $"{value:d}";
			    Answer.NumericValue = value?.Ticks == null ? 0 : Convert.ToDecimal(TimeSpan.FromTicks(value.Value.Ticks).TotalSeconds);
			    Answer.DateValue = value;
			    Answer.TimeValue = null;
			});
			UpdateSourceDocumentAndOrLine(requiredStatusUpdated);
			OnAnswerUpdated();
        }

        private void SetTimeValue(TimeSpan? value)
        {
			var requiredStatusUpdated = (_timeValue == null && value != null) || (_timeValue != null && value == null);
			_timeValue = value;
            
            if (Answer == null || Question == null)
                return;
            Error = !IsValidTime(value, out string errorMessage);
            if (Error)
            {
                ErrorMessage = errorMessage;
                return;
            }
            // The time is stored as today's date plus the time of day; SetAnswer reads back only
            // TimeOfDay when the answer is reloaded.
            DateTime? dateTime = value != null ? DateTime.Today.Add(value.Value) : (DateTime?)null;
			var realm = Realm.GetInstance(App.RealmConfig);
			realm.Write(() =>
			{
				if (!Answer.IsManaged)
				{
					realm.Add(Answer);
				}
				UpdateAnswerCommonFields();
			    Answer.Answer = $"{dateTime:t}";
			    // NumericValue holds the time in seconds, so 08:30 gives 30600; the text column
			    // uses the short time pattern.
			    Answer.NumericValue = value?.Ticks == null ? 0 : Convert.ToDecimal(TimeSpan.FromTicks(value.Value.Ticks).TotalSeconds);
			    Answer.DateValue = null;
			    Answer.TimeValue = dateTime;
			});
			UpdateSourceDocumentAndOrLine(requiredStatusUpdated);
			OnAnswerUpdated();
        }

        private void SetBooleanValue(bool value)
        {
	        // Booleans are not validated, so Error is left as it is.
	        _booleanValue = value;
			
            if (Answer == null || Question == null)
                return;
			var realm =  Realm.GetInstance(App.RealmConfig);
			realm.Write(() =>
			{
				if (!Answer.IsManaged)
				{
					realm.Add(Answer);
				}
				UpdateAnswerCommonFields();
			    Answer.Answer = $"{value}";
			    // Stored as 1 or 0 to match SetAnswer, which reads true only from 1.
			    Answer.NumericValue = value ? 1 : 0;
			    Answer.DateValue = null;
			    Answer.TimeValue = null;
			});
			// Status is recomputed on each change to a required question; for optional questions
			// it is recomputed only while the status is still Unknown.
			UpdateSourceDocumentAndOrLine(Question.Required);
			OnAnswerUpdated();
        }

        private bool IsValidText(string text, out string errorMessage)
        {
            // A MaxLength of zero or less falls back to 250 characters, so a 260-character answer
            // then fails with 250 in the message.
            var maxLength = Question.MaxLength > 0 ? Question.MaxLength : 250;
            if (text.Length > maxLength)
            {
                errorMessage = string.Format(WarehouseStrings.MaxLengthError, maxLength);
                return false;
            }

            // An invalid pattern is reported with its own message rather than as a mismatch; both
            // messages include the pattern.
            if (!MatchesRegexp(text, Question.Regexp, out bool patternError))
            {
                var format = patternError ? WarehouseStrings.RegularExpressionInvalid : WarehouseStrings.ValueNotMatchesExpression;
                errorMessage = string.Format(format, Question.Regexp);
                return false;
            }
            errorMessage = null;
            return true;
        }

        private bool IsValidNumber(decimal number, out string errorMessage)
        {
	        var min = Question.MinValue;
	        var max = Question.MaxValue;
	        // The validation type chooses which bounds apply: MinValue checks only the minimum,
	        // MaxValue only the maximum, and Range both.
	        var checkMax = Question.NumberValidationType == NumberValidationType.MaxValue ||
	                      Question.NumberValidationType == NumberValidationType.Range;
	        var checkMin = Question.NumberValidationType == NumberValidationType.MinValue ||
	                      Question.NumberValidationType == NumberValidationType.Range;
	        // For servers whose compatibility version is below 70200, any non-zero minimum or
	        // maximum turns on both bounds whatever the validation type.
	        var transitionalCheck = AppSettings.RemoteServerCompatibilityVersion < 70200 &&
	                                (min != decimal.Zero || max != decimal.Zero);
	        checkMin |= transitionalCheck;
	        checkMax |= transitionalCheck;
	        // A bound that is not checked becomes ±999999999999999; for example, type MinValue
	        // with min 5 and max 10 accepts 12 on a server at 70200 or above but rejects it below
	        // that.
	        var minNumber = checkMin
		        ? min
		        : new decimal(-999999999999999);
	        var maxNumber = checkMax ? max : new decimal(999999999999999);

            if (number < minNumber || number > maxNumber)
            {
                errorMessage = string.Format(WarehouseStrings.NumberMustBeInRange, 
	                Question.MinValue, Question.MaxValue);
                return false;
            }

            // Integer questions reject fractions: 2.5 differs from its floor 2 and fails, while
            // 3.0 passes.
            if (Question.QuestionType == QuestionType.Integer && number != Math.Floor(number))
            {
                errorMessage = WarehouseStrings.NoDecimalsAllowed;
                return false;
            }

            errorMessage = null;
            return true;
        }

        private bool IsValidDate(DateTime? date, out string errorMessage)
        {
            const int minYear = 1753;
            // A null date is valid, which lets the answer be cleared.
            if (date != null)
            {
                if (date.Value.Year < minYear)
                {
                    errorMessage = WarehouseStrings.InvalidDateError;
                    return false;
                }
            }
            errorMessage = null;
            return true;
        }

        private bool IsValidTime(TimeSpan? time, out string errorMessage)
        {
            if (time != null)
            {
                if (time.Value.Hours > 24)
                {
                    errorMessage = WarehouseStrings.InvalidTimeError;
                    return false;
                }
            }
            errorMessage = null;
            return true;
        }

        private bool MatchesRegexp(string value, string pattern, out bool patternError)
        {
            patternError = false;
            // Empty text or an empty pattern always passes; otherwise Regex.Match succeeds on a
            // match anywhere in the text unless the pattern anchors itself.
            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(pattern))
            {
                return true;
            }
            // An invalid pattern makes Regex.Match throw ArgumentException, which is reported
            // through patternError instead of propagating.
            try
            {
                return System.Text.RegularExpressions.Regex.Match(value, pattern).Success;
            }
            catch (ArgumentException)
            {
                patternError = true;
                return false;
            }
        }

        /// <summary>
        /// Changes the managed answer, so each setter calls it inside its Realm write. Lot and
        /// serial numbers are copied from the line only for tracking-scope questions on a line, and
        /// are cleared otherwise.
        /// </summary>
        private void UpdateAnswerCommonFields()
        {
	        Answer.Question = Question.Caption;
	        Answer.Modified = true;
	        if (DocumentLine != null && Question.QuestionScope == QuestionScope.Tracking)
	        {
	            Answer.LotNo = DocumentLine.LotNo;
	            Answer.SerialNo = DocumentLine.SerialNo;
	        }
	        else
	        {
		        Answer.LotNo = "";
				Answer.SerialNo = "";
	        }
        }

        /// <summary>
        /// Runs after the answer write, in a separate transaction, and marks the header and the
        /// line as modified.
        /// </summary>
        private void UpdateSourceDocumentAndOrLine(bool updatedRequiredStatus)
        {
			var realm = Realm.GetInstance(App.RealmConfig);
			realm.Write(() =>
			{
				if (DocumentHeader != null && !DocumentHeader.Modified)
					DocumentHeader.Modified = true;

				if (DocumentLine != null && !DocumentLine.Modified)
					DocumentLine.Modified = true;
			});

			// A status that is still Unknown on the line or the header forces a first computation
			// even when the required status did not change.
			var firstStatusUpdate = DocumentLine?.QuestionnaireStatus == QuestionnaireStatus.Unknown ||
									DocumentHeader?.QuestionnaireStatus == QuestionnaireStatus.Unknown;

			if (updatedRequiredStatus || firstStatusUpdate)
				UpdateDocumentOrLineQuestionnaireStatus();
        }

		private void UpdateDocumentOrLineQuestionnaireStatus()
        {
	        // Answers tied to a line update the line's status; answers without a line update the
	        // header's.
	        if (DocumentLine == null)
		        UpdateDocumentQuestionnaireStatus();
	        else
		        UpdateDocumentLineQuestionnaireStatus();
        }

        private void UpdateDocumentQuestionnaireStatus()
        {
	        if (DocumentHeader == null || DocumentLine != null || Question == null)
		        return;

	        if (DocumentHeader.QuestionnaireStatus == QuestionnaireStatus.Unknown || Question.Required)
	        {
				DocumentHeader.UpdateQuestionnaireStatus();
	        }
        }

        private void UpdateDocumentLineQuestionnaireStatus()
        {
	        if (DocumentLine == null || Question == null)
		        return;

	        if (DocumentLine.QuestionnaireStatus == QuestionnaireStatus.Unknown || Question.Required)
	        {
		        DocumentLine.UpdateQuestionnaireStatus();
	        }
		}

		/// <summary>
		/// The command gets this view model as the parameter for both CanExecute and Execute, and
		/// is skipped when it is unset or refuses to run.
		/// </summary>
		private void OnAnswerUpdated()
		{
			if (ValueUpdatedCommand != null && ValueUpdatedCommand.CanExecute(this))
			{
				ValueUpdatedCommand.Execute(this);
			}
		}
    }
}
