using System;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row that picks a time of day. While Time is empty the field shows Placeholder; closing
    /// the picker on an empty row takes the time it shows. Closing the picker runs ReturnCommand
    /// with ReturnCommandParameter.
    /// </summary>
    public class TimePickerCell : CustomCell
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan?),
            typeof(TimePickerCell), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TimePickerCell)b).UpdatePicker());

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string),
            typeof(TimePickerCell), null, propertyChanged: (b, o, n) => ((TimePickerCell)b).UpdatePicker());

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType),
            typeof(TimePickerCell), ReturnType.Default);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand),
            typeof(TimePickerCell));

        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object),
            typeof(TimePickerCell));

        private readonly TimePicker _picker;
        private bool _updating;

        public TimeSpan? Time
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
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

        public TimePickerCell()
        {
            _picker = new TimePicker();
            _picker.SetDynamicResource(TimePicker.TextColorProperty, "DefaultTextColor");
            _picker.PropertyChanged += OnPickerPropertyChanged;
            _picker.Unfocused += OnPickerClosed;
            SetInput(_picker);
            UpdatePicker();
        }

        private void OnPickerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_updating && e.PropertyName == TimePicker.TimeProperty.PropertyName)
                Time = _picker.Time;
        }

        private void OnPickerClosed(object sender, EventArgs e)
        {
            if (Time == null)
                Time = _picker.Time;

            if (ReturnCommand != null && ReturnCommand.CanExecute(ReturnCommandParameter))
                ReturnCommand.Execute(ReturnCommandParameter);
        }

        private void UpdatePicker()
        {
            if (_picker == null)
                return;

            _updating = true;
            if (Time.HasValue)
            {
                _picker.Time = Time.Value;
                _picker.Format = "t";
            }
            else
            {
                // A quoted format prints the placeholder as it is.
                _picker.Format = "'" + (Placeholder ?? "").Replace("'", "") + "'";
            }
            _updating = false;
        }
    }
}
