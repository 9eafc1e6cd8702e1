using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row that picks a date. While Date is empty the field shows Placeholder; closing the
    /// picker on an empty row takes the date it shows. Closing the picker runs ReturnCommand with
    /// ReturnCommandParameter.
    /// </summary>
    public class DatePickerCell : CustomCell
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?),
            typeof(DatePickerCell), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((DatePickerCell)b).UpdatePicker());

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string),
            typeof(DatePickerCell), null, propertyChanged: (b, o, n) => ((DatePickerCell)b).UpdatePicker());

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType),
            typeof(DatePickerCell), ReturnType.Default);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand),
            typeof(DatePickerCell));

        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object),
            typeof(DatePickerCell));

        private readonly DatePicker _picker;

        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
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

        public DatePickerCell()
        {
            _picker = new DatePicker();
            _picker.SetDynamicResource(DatePicker.TextColorProperty, "DefaultTextColor");
            _picker.DateSelected += (s, e) => Date = e.NewDate;
            _picker.Unfocused += OnPickerClosed;
            SetInput(_picker);
            UpdatePicker();
        }

        private void OnPickerClosed(object sender, EventArgs e)
        {
            if (Date == null)
                Date = _picker.Date;

            if (ReturnCommand != null && ReturnCommand.CanExecute(ReturnCommandParameter))
                ReturnCommand.Execute(ReturnCommandParameter);
        }

        private void UpdatePicker()
        {
            if (_picker == null)
                return;

            if (Date.HasValue)
            {
                _picker.Date = Date.Value.Date;
                _picker.Format = "d";
            }
            else
            {
                // A quoted format prints the placeholder as it is.
                _picker.Format = "'" + (Placeholder ?? "").Replace("'", "") + "'";
            }
        }
    }
}
