/*
 * Contract for the single-line editor. It lets the user step to the previous or next line and
 * adjust the selected quantity by one unit or take or place all units. It also exposes the line,
 * its parent line, bin and license plate, and the line's questionnaire lines and answer view
 * models. Flags report whether take-all, place-all and quantity changes are allowed.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Warehouse.Models;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.LicensePlates;
using Warehouse.Models.Questionnaires;
using Warehouse.ViewModels.Questionnaires;

namespace Warehouse.ViewModels.Common
{
    public interface IEditLineViewModel
    {
        ICommand SelectPreviousLineCommand { get; }

        ICommand SelectNextLineCommand { get; }

        ICommand TakeAllUnitsCommand { get; }

        ICommand PlaceAllUnitsCommand { get; }

        ICommand RemoveUnitFromQuantityCommand { get; }

        ICommand AddUnitToQuantityCommand { get; }

        /// <summary>
        /// Settable while VisibleMaxQuantity is read-only, so the editor changes the amount but not
        /// the shown upper limit.
        /// </summary>
        decimal SelectedQuantity { get; set; }

        decimal VisibleMaxQuantity { get; }

        IDocumentLine SelectedDocumentLine { get; }

        IDocumentLine ParentDocumentLine { get; }

        /// <summary>
        /// Questionnaire lines and answer view models are exposed as two separate lists;
        /// HasLineQuestions reports whether the line has questions.
        /// </summary>
        List<QuestionnaireLine> SelectedLineQuestionnaireLines { get; }

        List<QuestionAnswerViewModel> SelectedLineQuestionAnswers { get; }

        Bin SelectedBin { get; }

        LicensePlate SelectedLicensePlate { get; }

        bool HasLineQuestions { get; }

        bool TakeAllEnabled { get; }

        bool CanChangeSelectedLineQuantity { get; }

        bool PlaceAllEnabled { get; }
    }
}
