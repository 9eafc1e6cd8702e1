/*
 * A label showing a decimal quantity, optionally followed by an outstanding amount, rebuilds its
 * text whenever either bindable property changes. Each setter skips equal values, stores through
 * its bindable property and raises the change event that the constructor's handler formats into
 * Text.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;

namespace Warehouse.Controls
{
    public class QuantityLabel : RoundedLabel
    {
        public decimal Quantity
        {
            get => (decimal)GetValue(QuantityProperty);
            set
            {
                // An equal value returns here, so it raises no change event and the text is not
                // rebuilt.
                if (decimal.Equals(Quantity, value))
                {
                    return;
                }

                SetValue(QuantityProperty, value);
                OnPropertyChanged(nameof(Quantity));
            }
        }

        public decimal? Outstanding
        {
            get => (decimal?)GetValue(OutstandingProperty);
            set
            {
                // Two nulls count as equal, while null against any number counts as a change.
                if (Nullable.Equals(Outstanding, value))
                {
                    return;
                }

                SetValue(OutstandingProperty, value);
                OnPropertyChanged(nameof(Outstanding));
            }
        }

        /// <summary>
        /// With TwoWay as the default, bindings also write label changes back to their source.
        /// </summary>
        public static readonly BindableProperty QuantityProperty = BindableProperty.Create(nameof(Quantity),
            typeof(decimal), typeof(QuantityLabel), decimal.Zero, BindingMode.TwoWay);

        public static readonly BindableProperty OutstandingProperty = BindableProperty.Create(nameof(Outstanding),
            typeof(decimal?), typeof(QuantityLabel), null, BindingMode.TwoWay);

        public QuantityLabel()
        {
            PropertyChanged += QuantityLabel_OnPropertyChanged;
            // This matches what the handler would produce for the default Quantity 0 with no
            // Outstanding, since those defaults raise no change.
            Text = " 0 ";
        }

        private void QuantityLabel_OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Other property changes are ignored, including the Text assignment below, so
            // formatting does not re-enter.
            if (args.PropertyName != nameof(Quantity) && args.PropertyName != nameof(Outstanding))
            {
                return;
            }

            // " 1,234.5 / 10 " for Quantity 1234.5, Outstanding 10; a null Outstanding drops the
            // second argument. Separators follow the current culture; a sixth decimal rounds.
            // With "Show pending quantity" on, the first figure is what is still pending.
            var quantityFormat = Outstanding.HasValue ? " {0:#,##0.#####} / {1:#,##0.#####} " : " {0:#,##0.#####} ";
            // With Outstanding 10 and Quantity 4, the setting on shows " 6 / 10 " and off shows "
            // 4 / 10 ".
            var quantity = Outstanding.HasValue && AppSettings.ShowPendingQuantity ? Outstanding.Value - Quantity : Quantity;
            Text = string.Format(quantityFormat, quantity, Outstanding);
        }
    }
}
