using System;
using System.Globalization;

namespace Warehouse.Converters
{
    /// <summary>
    /// Icon of a licence plate line: a full box when it has contents, an empty one otherwise.
    /// </summary>
    public class ContainerIconConverter : OneWayConverter
    {
        private const string FullBox = "\uf49c";
        private const string EmptyBox = "\uf466";

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool hasContents && hasContents ? FullBox : EmptyBox;
        }
    }
}
