/*
 * Builds a time row around a TimePicker that stays in step with the nullable Time property in both
 * directions. Changes to Time or Placeholder go through UpdatePicker, which copies the value into
 * the picker. It also switches the picker's Format between the short-time pattern "t" and
 * PlaceholderFormat. Time changes made in the picker flow back to Time through PropertyChanged.
 * The _updating flag stops the two directions from feeding each other.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row that picks a time of day. While Time is empty the field shows Placeholder; closing
    /// the picker on an empty row takes the time it shows. Closing the picker runs ReturnCommand
    /// with ReturnCommandParameter.
    /// </summary>
    public class TimePickerCell : InputCell
    {
        public static readonly BindableProperty TimeProperty = BindableProperty.Create(nameof(Time), typeof(TimeSpan?),
            typeof(TimePickerCell), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((TimePickerCell)b).UpdatePicker());

        private readonly TimePicker _picker;
        /// <summary>
        /// True only while UpdatePicker is writing to the picker, so that the picker's changes from
        /// there are not copied back into Time.
        /// </summary>
        private bool _updating;

        public TimeSpan? Time
        {
            get => (TimeSpan?)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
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
            // An empty row takes the time the picker shows, so closing it without choosing still
            // stores a value before RunReturnCommand runs.
            if (Time == null)
                Time = _picker.Time;

            RunReturnCommand();
        }

        protected override void OnPlaceholderChanged()
        {
            UpdatePicker();
        }

        private void UpdatePicker()
        {
            // Guards calls that arrive before the constructor has created the picker.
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
                // With no Time, the picker's own time is left as it was and only the format
                // changes, so the placeholder shows.
                _picker.Format = PlaceholderFormat;
            }
            _updating = false;
        }
    }
}
