using System;

#nullable enable

namespace Warehouse.Controls;

/// <summary>
/// What the picker dialog returns: whether the user accepted, and the chosen date or time.
/// </summary>
public class DateTimePickerResult
{
    public bool Accepted { get; set; }
    public DateTime? SelectedDateTime { get; set; }
}
