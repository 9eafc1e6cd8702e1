using System;
using System.Globalization;
using System.Linq;
using Warehouse.ViewModels;
using Xamarin.Forms;

namespace Warehouse.Converters
{
    /// <summary>
    /// Height of the extra-information row of a document line: one subtitle line when there is
    /// text to show, nothing otherwise.
    /// </summary>
    public class ExtraInfoRowHeightConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value as string))
                return new GridLength(0);

            var height = Application.Current != null && Application.Current.Resources.TryGetValue("ListSubtitleLineHeight", out object lineHeight)
                ? System.Convert.ToDouble(lineHeight)
                : 22;
            return new GridLength(height);
        }
    }

    /// <summary>
    /// Width of the column that holds a quantity label. Bound to one number, the label shows that
    /// number alone; bound to two (quantity and outstanding), it shows "quantity / outstanding",
    /// unless the second one is null.
    /// </summary>
    public class QuantityLabelWidthConverter : OneWayConverter, IMultiValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new GridLength(WarehouseBaseViewModel.GetWidthForQuantityLabel(ToDecimal(value) ?? 0, false));
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var numbers = (values ?? new object[0]).Select(ToDecimal).ToList();
            var includeOutstanding = numbers.Count > 1 && numbers[1].HasValue;
            var max = numbers.Max() ?? 0;

            return new GridLength(WarehouseBaseViewModel.GetWidthForQuantityLabel(max, includeOutstanding));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
