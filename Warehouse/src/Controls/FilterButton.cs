using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// The filter button of a list: plain while nothing is filtered, bold with a filter icon while
    /// a filter is selected, and bold with a clear (x) icon when tapping it clears the filter.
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
                button.ClearValue(FontAttributesProperty);
                button.ImageSource = null;
                return;
            }

            button.FontAttributes = FontAttributes.Bold;
            button.ImageSource = new FontImageSource
            {
                FontFamily = "FontAwesomeLight",
                Glyph = status == FilterButtonStatus.ClearFilter ? "\uf00d" : "\uf0b0",
                Size = button.FontSize,
                Color = button.TextColor
            };
        }
    }
}
