/*
 * Callers set Type, Title, both button texts and an optional, nullable SelectedDateTime, then
 * await Show for a DateTimePickerResult.
 */
using System;
using System.Threading.Tasks;

#nullable enable

namespace Warehouse.Controls;

public interface IDateTimePickerDialog
{
    DateTimePickerType Type { get; set; }
    string Title { get; set; }
    string CancelButtonText { get; set; }
    string AcceptButtonText { get; set; }
    DateTime? SelectedDateTime { get; set; }
    Task<DateTimePickerResult> Show();
}
