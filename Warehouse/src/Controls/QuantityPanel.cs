/*
 * Builds a quantity editor entirely in code and keeps it in step with eleven bindable properties.
 * Each of them is registered through the local Create helper, whose change callback reruns
 * Refresh, so any property change redraws every label, both button states and the entry text.
 * Typing and the - and + buttons all set Quantity, and that change runs Refresh in turn. The
 * unit-of-measure button only forwards taps to OnUnitOfMeasureTappedCommand.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// Quantity editor at the bottom of the detail pages: the selected line and bin, the action
    /// (take or place), a quantity field with - and + buttons, the most that can still be entered, the
    /// unit of measure and, once the quantity has reached MaxQuantity, the message that explains it. Quantity is
    /// bound two-way; the view model decides whether a new quantity is accepted and, if not, sets
    /// it back, which the field then shows.
    /// </summary>
    public class QuantityPanel : ContentView
    {
        /// <summary>
        /// Only Quantity defaults to TwoWay, so a page that binds it without a mode still gets
        /// typed values back; every other property defaults to OneWay.
        /// </summary>
        public static readonly BindableProperty QuantityProperty = Create(nameof(Quantity), typeof(decimal), 0m, BindingMode.TwoWay);
        public static readonly BindableProperty MaxQuantityProperty = Create(nameof(MaxQuantity), typeof(decimal), 0m);
        public static readonly BindableProperty OutstandingQuantityProperty = Create(nameof(OutstandingQuantity), typeof(decimal), 0m);
        public static readonly BindableProperty DescriptionProperty = Create(nameof(Description), typeof(string), null);
        public static readonly BindableProperty UnitOfMeasureProperty = Create(nameof(UnitOfMeasure), typeof(string), null);
        public static readonly BindableProperty BinCodeProperty = Create(nameof(BinCode), typeof(string), null);
        public static readonly BindableProperty ModeProperty = Create(nameof(Mode), typeof(QuantityPanelActionType), QuantityPanelActionType.Take);
        public static readonly BindableProperty MaxQuantityReachedMessageProperty = Create(nameof(MaxQuantityReachedMessage), typeof(string), null);
        /// <summary>
        /// Read only by NextQuantity: typed values and the minus button are not limited by it.
        /// </summary>
        public static readonly BindableProperty AllowExtraQuantityProperty = Create(nameof(AllowExtraQuantity), typeof(bool), false);
        /// <summary>
        /// Refresh copies this into the unit button's IsEnabled, so the button ignores taps while
        /// it is false.
        /// </summary>
        public static readonly BindableProperty CanChangeUnitOfMeasureCodeProperty = Create(nameof(CanChangeUnitOfMeasureCode), typeof(bool), false);
        public static readonly BindableProperty OnUnitOfMeasureTappedCommandProperty = Create(nameof(OnUnitOfMeasureTappedCommand), typeof(ICommand), null);

        private readonly Label _descriptionLabel;
        private readonly Label _binLabel;
        private readonly Label _modeLabel;
        /// <summary>
        /// Refresh returns early while this field is null, so a property change that arrives before
        /// the controls exist draws nothing.
        /// </summary>
        private readonly Entry _quantityEntry;
        private readonly Label _maxQuantityLabel;
        private readonly Label _maxQuantityReachedLabel;
        private readonly FlatButton _unitOfMeasureButton;

        public decimal Quantity { get => (decimal)GetValue(QuantityProperty); set => SetValue(QuantityProperty, value); }
        public decimal MaxQuantity { get => (decimal)GetValue(MaxQuantityProperty); set => SetValue(MaxQuantityProperty, value); }
        public decimal OutstandingQuantity { get => (decimal)GetValue(OutstandingQuantityProperty); set => SetValue(OutstandingQuantityProperty, value); }
        public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
        public string UnitOfMeasure { get => (string)GetValue(UnitOfMeasureProperty); set => SetValue(UnitOfMeasureProperty, value); }
        public string BinCode { get => (string)GetValue(BinCodeProperty); set => SetValue(BinCodeProperty, value); }
        public QuantityPanelActionType Mode { get => (QuantityPanelActionType)GetValue(ModeProperty); set => SetValue(ModeProperty, value); }
        public string MaxQuantityReachedMessage { get => (string)GetValue(MaxQuantityReachedMessageProperty); set => SetValue(MaxQuantityReachedMessageProperty, value); }
        public bool AllowExtraQuantity { get => (bool)GetValue(AllowExtraQuantityProperty); set => SetValue(AllowExtraQuantityProperty, value); }
        public bool CanChangeUnitOfMeasureCode { get => (bool)GetValue(CanChangeUnitOfMeasureCodeProperty); set => SetValue(CanChangeUnitOfMeasureCodeProperty, value); }
        public ICommand OnUnitOfMeasureTappedCommand { get => (ICommand)GetValue(OnUnitOfMeasureTappedCommandProperty); set => SetValue(OnUnitOfMeasureTappedCommandProperty, value); }

        public QuantityPanel()
        {
            _descriptionLabel = new Label { TextColor = Color.White, FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
            _binLabel = new Label { TextColor = Color.White, HorizontalOptions = LayoutOptions.EndAndExpand };
            _modeLabel = new Label { TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
            _quantityEntry = new Entry
            {
                StyleId = "Quantity",
                Keyboard = Keyboard.Numeric,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White
            };
            // Subscribed before the first Refresh writes Text, so that write also passes through
            // OnQuantityTextChanged: "0" parses to 0, which equals Quantity, so nothing is set.
            _quantityEntry.TextChanged += OnQuantityTextChanged;
            _maxQuantityLabel = new Label { TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
            _maxQuantityReachedLabel = new Label { TextColor = Color.White };
            // Starts disabled; the Refresh at the end of the constructor replaces this with
            // CanChangeUnitOfMeasureCode.
            _unitOfMeasureButton = new FlatButton { TextColor = Color.White, BackgroundColor = Color.Transparent, IsEnabled = false };
            _unitOfMeasureButton.Clicked += OnUnitOfMeasureClicked;

            var minusButton = new FlatButton { Text = "-", TextColor = Color.White, BackgroundColor = Color.Transparent, WidthRequest = 50 };
            // Floors at 0, so 0.4 becomes 0 rather than -0.6. Unlike plus, it does not look at
            // MaxQuantity or AllowExtraQuantity.
            minusButton.Clicked += (s, e) => Quantity = Math.Max(0, Quantity - 1);
            var plusButton = new FlatButton { Text = "+", TextColor = Color.White, BackgroundColor = Color.Transparent, WidthRequest = 50 };
            plusButton.Clicked += (s, e) => Quantity = NextQuantity();

            Content = new StackLayout
            {
                Padding = new Thickness(10, 5),
                Spacing = 0,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _descriptionLabel, _binLabel } },
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _modeLabel, minusButton, _quantityEntry, _maxQuantityLabel, plusButton, _unitOfMeasureButton } },
                    _maxQuantityReachedLabel
                }
            };
            // Draws the defaults: empty description and bin, the Take text, quantity 0, and no
            // maximum label because both limits are 0.
            Refresh();
        }

        /// <summary>
        /// OneWay unless a mode is passed. Because every property registered here redraws the whole
        /// panel, a property that changes often redraws all labels each time.
        /// </summary>
        private static BindableProperty Create(string name, Type type, object defaultValue, BindingMode mode = BindingMode.OneWay)
        {
            return BindableProperty.Create(name, type, typeof(QuantityPanel), defaultValue, mode,
                propertyChanged: (bindable, oldValue, newValue) => ((QuantityPanel)bindable).Refresh());
        }

        /// <summary>
        /// One unit more; without AllowExtraQuantity a step that would pass MaxQuantity stops at it
        /// (a quantity already at the maximum still goes up, for the view model to refuse).
        /// </summary>
        private decimal NextQuantity()
        {
            // With MaxQuantity 5 and no extra allowed: 4.5 gives 5, 3 gives 4, and 5 gives 6,
            // because Quantity < MaxQuantity is false at 5.
            var next = Quantity + 1;
            if (!AllowExtraQuantity && Quantity < MaxQuantity && next > MaxQuantity)
                next = MaxQuantity;
            return next;
        }

        /// <summary>
        /// Parsing uses the current culture, the same as Refresh, so on a comma-decimal device
        /// "1,5" is read as 1.5 and shown back the same way.
        /// </summary>
        private void OnQuantityTextChanged(object sender, TextChangedEventArgs e)
        {
            // A partly typed or empty number waits for the next key.
            if (decimal.TryParse(e.NewTextValue, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal quantity) && quantity != Quantity)
                Quantity = quantity;
        }

        private void OnUnitOfMeasureClicked(object sender, EventArgs e)
        {
            // CanExecute is asked with null, the same value the command is run with.
            if (OnUnitOfMeasureTappedCommand != null && OnUnitOfMeasureTappedCommand.CanExecute(null))
                OnUnitOfMeasureTappedCommand.Execute(null);
        }

        private void Refresh()
        {
            // Property changes can arrive before the constructor has created the controls; this
            // guard skips them.
            if (_quantityEntry == null)
                return;

            _descriptionLabel.Text = Description;
            _binLabel.Text = BinCode;
            // Any Mode other than Place shows the Take text.
            _modeLabel.Text = Mode == QuantityPanelActionType.Place ? WarehouseStrings.Place : WarehouseStrings.Take;
            _unitOfMeasureButton.Text = UnitOfMeasure;
            // Hidden when there is no unit; its enabled state still follows
            // CanChangeUnitOfMeasureCode.
            _unitOfMeasureButton.IsVisible = !string.IsNullOrEmpty(UnitOfMeasure);
            _unitOfMeasureButton.IsEnabled = CanChangeUnitOfMeasureCode;
            // The smaller of the limit and what is still outstanding, as the edit popup shows it; none when it is 0.
            var visibleMaxQuantity = Math.Min(MaxQuantity, OutstandingQuantity);
            // "0.#####" keeps up to five decimals and drops trailing zeros, so 12.50 shows as "/
            // 12.5" and 3 as "/ 3".
            _maxQuantityLabel.Text = "/ " + visibleMaxQuantity.ToString("0.#####", CultureInfo.CurrentCulture);
            _maxQuantityLabel.IsVisible = visibleMaxQuantity != 0;
            _maxQuantityReachedLabel.Text = MaxQuantityReachedMessage;
            // Compares with MaxQuantity itself, not the shown minimum: with MaxQuantity 10 and
            // OutstandingQuantity 4 the label reads "/ 4", but the message appears only from 10.
            _maxQuantityReachedLabel.IsVisible = Quantity >= MaxQuantity && !string.IsNullOrEmpty(MaxQuantityReachedMessage);

            // The text is only rewritten when it does not already say the quantity, so "1." stays
            // while it is being typed.
            if (!decimal.TryParse(_quantityEntry.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal shown) || shown != Quantity)
                _quantityEntry.Text = Quantity.ToString("0.#####", CultureInfo.CurrentCulture);
        }
    }
}
