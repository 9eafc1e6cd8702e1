using System.Globalization;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row with a number field. The value can be bound as a number (Number) or as text (Text);
    /// the two follow each other. Return runs ReturnCommand with ReturnCommandParameter.
    /// </summary>
    public class NumericCell : InputCell
    {
        public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(decimal?),
            typeof(NumericCell), null, BindingMode.TwoWay, propertyChanged: OnNumberChanged);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(NumericCell), null, BindingMode.TwoWay, propertyChanged: OnTextChanged);

        public decimal? Number
        {
            get => (decimal?)GetValue(NumberProperty);
            set => SetValue(NumberProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public NumericCell()
        {
            var entry = CreateEntry();
            entry.Keyboard = Keyboard.Numeric;
            Bind(entry, Entry.TextProperty, nameof(Text), BindingMode.TwoWay);
            SetInput(entry);
        }

        private static decimal? Parse(string text)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal number) ? number : (decimal?)null;
        }

        private static void OnNumberChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (NumericCell)bindable;
            // The text is left alone while it already says the number (e.g. "1." being typed).
            if (Parse(cell.Text) != cell.Number)
                cell.Text = cell.Number?.ToString(CultureInfo.CurrentCulture);
        }

        private static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var cell = (NumericCell)bindable;
            var number = Parse((string)newValue);
            // Text that is not a number yet (such as "-") keeps the last number, unless it is empty.
            if (number.HasValue || string.IsNullOrEmpty((string)newValue))
                cell.Number = number;
        }
    }
}
