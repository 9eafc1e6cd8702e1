/*
 * Contract for a document page's action bar. It exposes settable commands to send to the server,
 * lock the header, add a license plate, open the line editor and filter, plus the read-only flags
 * and filter label and status that decide which actions the page shows.
 */
using System.Windows.Input;
using Warehouse.Controls;
using Warehouse.Models;

namespace Warehouse.ViewModels.Common
{
    public interface IDocumentActionsViewModel
    {
        ICommand SendToServerCommand { get; set; }

        ICommand LockHeaderCommand { get; set; }

        ICommand AddLicensePlateCommand { get; set; }

        ICommand ShowEditLinePageCommand { get; set; }

        ICommand FilterCommand { get; set; }

        bool Editable { get; }

        bool CanBeLocked { get; }

        bool LockedByAnotherUser { get; }

        bool CanAddLicensePlates { get; }

        bool ShowEditLineButton { get; }

        string SelectedFilterLabel { get; }

        FilterButtonStatus SelectedFilterStatus { get; }
    }
}
