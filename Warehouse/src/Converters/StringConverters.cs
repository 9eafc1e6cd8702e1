using System;
using System.Globalization;
using Warehouse.Models;
using Warehouse.Resources;

namespace Warehouse.Converters
{
    /// <summary>
    /// True when the text has at least one character.
    /// </summary>
    public class StringHasValueConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value as string);
        }
    }

    /// <summary>
    /// True when the text is null or empty.
    /// </summary>
    public class IsNullOrEmptyStringConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string);
        }
    }

    /// <summary>
    /// Shows "-" (or the converter parameter) instead of a null or empty text.
    /// </summary>
    public class DefaultIfEmptyStringConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            return string.IsNullOrEmpty(text) ? parameter as string ?? "-" : text;
        }
    }

    /// <summary>
    /// Caption of the lock action for a document's assigned user: Lock when nobody holds it,
    /// Unlock when someone does.
    /// </summary>
    public class LockStatusTextConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? WarehouseStrings.Lock : WarehouseStrings.Unlock;
        }
    }

    /// <summary>
    /// Name of a document type; the parameter "Plural" gives the plural name.
    /// </summary>
    public class WarehouseDocTypeToStringConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is WarehouseDocType docType))
                return value?.ToString() ?? "";

            return parameter as string == "Plural" ? docType.GetPluralString() : docType.GetString();
        }
    }
}
