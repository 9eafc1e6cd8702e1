/*
 * Builds a selection row around a Picker. Its ItemsSource, SelectedItem (two-way) and Title are
 * bound to the cell, with Placeholder used as the title. ItemDisplayBinding is kept as a plain
 * string and turned into a Binding on the picker when set. Losing focus on the picker runs
 * RunReturnCommand.
 */
using System.Collections;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row that picks one of ItemsSource. ItemDisplayBinding is the path of the property to
    /// show for each item (the item's text when empty). Closing the picker runs ReturnCommand with
    /// ReturnCommandParameter.
    /// </summary>
    public class PickerCell : InputCell
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList),
            typeof(PickerCell));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object),
            typeof(PickerCell), null, BindingMode.TwoWay);

        private readonly Picker _picker;
        /// <summary>
        /// Holds the last path string as given, while the picker keeps the Binding built from it.
        /// </summary>
        private string _itemDisplayBinding;

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string ItemDisplayBinding
        {
            get => _itemDisplayBinding;
            set
            {
                _itemDisplayBinding = value;
                // A null or empty path clears the picker's ItemDisplayBinding, so each item shows
                // its own text. A path such as "Name" becomes new Binding("Name"), read from each
                // item.
                _picker.ItemDisplayBinding = string.IsNullOrEmpty(value) ? null : new Binding(value);
            }
        }

        public PickerCell()
        {
            _picker = new Picker();
            _picker.SetDynamicResource(Picker.TextColorProperty, "DefaultTextColor");
            // The title carries Placeholder, so it takes the placeholder colour resource rather
            // than the text colour.
            _picker.SetDynamicResource(Picker.TitleColorProperty, "DefaultPlaceHolderColor");
            Bind(_picker, Picker.ItemsSourceProperty, nameof(ItemsSource));
            Bind(_picker, Picker.SelectedItemProperty, nameof(SelectedItem), BindingMode.TwoWay);
            Bind(_picker, Picker.TitleProperty, nameof(Placeholder));
            _picker.Unfocused += (s, e) => RunReturnCommand();
            SetInput(_picker);
        }
    }
}
