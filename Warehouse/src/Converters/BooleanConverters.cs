using System;
using System.Collections;
using System.Globalization;

namespace Warehouse.Converters
{
    /// <summary>
    /// True becomes false and false becomes true.
    /// </summary>
    public class InverseBooleanConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }

    /// <summary>
    /// True for any value that is not null.
    /// </summary>
    public class IsNotNullConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }
    }

    /// <summary>
    /// A nullable boolean read as a boolean: null is false, a bool is itself, any other value is
    /// true.
    /// </summary>
    public class NullOrValueBooleanConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b ? b : value != null;
        }
    }

    /// <summary>
    /// True when the list is null or has no items.
    /// </summary>
    public class IsListEmptyConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ICollection collection)
                return collection.Count == 0;

            return !(value is IEnumerable enumerable) || !enumerable.GetEnumerator().MoveNext();
        }
    }

    /// <summary>
    /// True when the number is zero (or null).
    /// </summary>
    public class IsZeroConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ToDecimal(value) ?? 0) == 0;
        }
    }

    /// <summary>
    /// True when the number is not zero.
    /// </summary>
    public class IsNotZeroConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ToDecimal(value) ?? 0) != 0;
        }
    }
}
