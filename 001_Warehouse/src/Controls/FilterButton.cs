using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// The filter button of a list: plain while nothing is filtered, bold in the primary colour
    /// while a filter is selected, and with a clear (x) icon when tapping it clears the filter.
    /// </summary>
    public class FilterButton : Button
    {
        public static readonly BindableProperty StatusProperty = BindableProperty.Create(nameof(Status), typeof(FilterButtonStatus),
            typeof(FilterButton), FilterButtonStatus.NoFilter, propertyChanged: OnStatusChanged);

        public FilterButtonStatus Status
        {
            get => (FilterButtonStatus)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        private static void OnStatusChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var button = (FilterButton)bindable;
            var status = (FilterButtonStatus)newValue;

            if (status == FilterButtonStatus.NoFilter)
            {
                // Back to what the style says.
                button.ClearValue(TextColorProperty);
                button.ClearValue(FontAttributesProperty);
            }
            else
            {
                if (Application.Current != null && Application.Current.Resources.TryGetValue("PrimaryColor", out object primaryColor))
                    button.TextColor = (Color)primaryColor;
                button.FontAttributes = FontAttributes.Bold;
            }

            button.ImageSource = status == FilterButtonStatus.ClearFilter
                ? new FontImageSource { FontFamily = "FontAwesomeLight", Glyph = "\uf00d", Size = button.FontSize, Color = button.TextColor }
                : null;
        }
    }
}
