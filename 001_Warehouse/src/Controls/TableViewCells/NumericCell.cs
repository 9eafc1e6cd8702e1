using System.Globalization;
using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row with a number field. The value can be bound as a number (Number) or as text (Text);
    /// the two follow each other. Return runs ReturnCommand with ReturnCommandParameter.
    /// </summary>
    public class NumericCell : CustomCell
    {
        public static readonly BindableProperty NumberProperty = BindableProperty.Create(nameof(Number), typeof(decimal?),
            typeof(NumericCell), null, BindingMode.TwoWay, propertyChanged: OnNumberChanged);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(NumericCell), null, BindingMode.TwoWay, propertyChanged: OnTextChanged);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string),
            typeof(NumericCell));

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType),
            typeof(NumericCell), ReturnType.Default);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand),
            typeof(NumericCell));

        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object),
            typeof(NumericCell));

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

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ReturnType ReturnType
        {
            get => (ReturnType)GetValue(ReturnTypeProperty);
            set => SetValue(ReturnTypeProperty, value);
        }

        public ICommand ReturnCommand
        {
            get => (ICommand)GetValue(ReturnCommandProperty);
            set => SetValue(ReturnCommandProperty, value);
        }

        public object ReturnCommandParameter
        {
            get => GetValue(ReturnCommandParameterProperty);
            set => SetValue(ReturnCommandParameterProperty, value);
        }

        public NumericCell()
        {
            var entry = new Entry { Keyboard = Keyboard.Numeric };
            entry.SetDynamicResource(Entry.TextColorProperty, "DefaultTextColor");
            entry.SetDynamicResource(Entry.PlaceholderColorProperty, "DefaultPlaceHolderColor");
            Bind(entry, Entry.TextProperty, nameof(Text), BindingMode.TwoWay);
            Bind(entry, Entry.PlaceholderProperty, nameof(Placeholder));
            Bind(entry, Entry.ReturnTypeProperty, nameof(ReturnType));
            Bind(entry, Entry.ReturnCommandProperty, nameof(ReturnCommand));
            Bind(entry, Entry.ReturnCommandParameterProperty, nameof(ReturnCommandParameter));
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
