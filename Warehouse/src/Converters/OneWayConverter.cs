using System;
using System.Globalization;
using Xamarin.Forms;

namespace Warehouse.Converters
{
    /// <summary>
    /// Base of the converters that only feed one-way bindings; converting back is not supported.
    /// </summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Any number (int, decimal, double, a nullable one...) as a decimal; null or a non-number
        /// gives null.
        /// </summary>
        protected static decimal? ToDecimal(object value)
        {
            return value is IConvertible convertible && !(value is string) && !(value is bool)
                ? convertible.ToDecimal(CultureInfo.InvariantCulture)
                : (decimal?)null;
        }
    }
}
