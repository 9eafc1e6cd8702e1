/*
 * Contract for a document's context menu. It exposes commands for header details, printing,
 * sorting, item info, line deletion and settings, plus lock and unlock commands. The selected line
 * and flags let the menu enable or hide entries.
 */
using System.Windows.Input;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Common
{
    public interface IDocumentMenuViewModel
    {
        ICommand GoToHeaderDetailsCommand { get; }

        ICommand PrintHeaderCommand { get; }

        ICommand SortCommand { get; }

        ICommand GoToSelectedItemInfoCommand { get; }

        ICommand PrintLineCommand { get; }

        ICommand DeleteSelectedLineCommand { get; }

        ICommand GoToSettingsCommand { get; }

        /// <summary>
        /// Unlike the get-only commands above, the lock and unlock commands can be assigned from
        /// outside.
        /// </summary>
        ICommand LockHeaderCommand { get; set; }

        ICommand UnlockHeaderCommand { get; set; }

        IDocumentLine SelectedDocumentLine { get; }

        bool SelectedLineCanBeDeleted { get; }

        bool CanBeLocked { get; }

        bool Editable { get; }
    }
}
