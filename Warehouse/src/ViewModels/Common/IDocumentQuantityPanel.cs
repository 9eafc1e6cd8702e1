/*
 * Contract for the quantity entry panel on a document line. It exposes the selected, outstanding
 * and maximum quantities, with a message for reaching the maximum, and the selected line and bin.
 * It also carries the unit-of-measure command, flags for editing and changing units, and the
 * current panel action.
 */
using System.Windows.Input;
using Warehouse.Controls;
using Warehouse.Models;
using Warehouse.Models.DocumentLines;

namespace Warehouse.ViewModels.Common
{
    public interface IDocumentQuantityPanel
    {
        ICommand OnUnitOfMeasureTappedCommand { get; set; }

        /// <summary>
        /// All three quantities are decimal and settable, so fractional amounts can be entered or
        /// reset by the implementer.
        /// </summary>
        decimal SelectedQuantity { get; set; }

        decimal OutstandingQuantity { get; set; }

        decimal MaxQuantity { get; set; }

        string MaxQuantityReachedMessage { get; }

        IDocumentLine SelectedDocumentLine { get; }

        Bin SelectedBin { get; }

        bool CanChangeUnitOfMeasure { get; }

        bool Editable { get; }

        QuantityPanelActionType SelectedAction { get; }
    }
}
