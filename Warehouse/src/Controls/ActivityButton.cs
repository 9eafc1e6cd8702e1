/*
 * Turns a bindable busy flag into button state: each change of IsBusy disables or enables the
 * button and adds or removes an icon.
 */
using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// A button that, while IsBusy, is disabled and shows a spinner icon next to its text.
    /// </summary>
    public class ActivityButton : Button
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool),
            typeof(ActivityButton), false, propertyChanged: OnIsBusyChanged);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        private static void OnIsBusyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (ActivityButton)bindable;
            var busy = (bool)newValue;

            button.IsEnabled = !busy;
            // The icon copies FontSize and TextColor at the moment of the change, so later changes
            // to either do not reach an icon already shown.
            button.ImageSource = busy
                ? new FontImageSource { FontFamily = "FontAwesomeLight", Glyph = "\uf110", Size = button.FontSize, Color = button.TextColor }
                : null;
        }
    }
}
