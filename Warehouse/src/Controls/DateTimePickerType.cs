/*
 * Picks Date or Time mode for IDateTimePickerDialog.Type; Date is zero, the default.
 */
#nullable enable

namespace Warehouse.Controls;

public enum DateTimePickerType
{
    Date,
    Time
}
