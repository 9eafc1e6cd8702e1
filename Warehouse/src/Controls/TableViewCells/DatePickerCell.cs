using System;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row that picks a date. While Date is empty the field shows Placeholder; closing the
    /// picker on an empty row takes the date it shows. Closing the picker runs ReturnCommand with
    /// ReturnCommandParameter.
    /// </summary>
    public class DatePickerCell : InputCell
    {
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime?),
            typeof(DatePickerCell), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((DatePickerCell)b).UpdatePicker());

        private readonly DatePicker _picker;

        public DateTime? Date
        {
            get => (DateTime?)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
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

            RunReturnCommand();
        }

        protected override void OnPlaceholderChanged()
        {
            UpdatePicker();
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
                _picker.Format = PlaceholderFormat;
            }
        }
    }
}
