using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row with an on/off switch at its end.
    /// </summary>
    public class SwitchCell : CustomCell
    {
        public static readonly BindableProperty OnProperty = BindableProperty.Create(nameof(On), typeof(bool),
            typeof(SwitchCell), false, BindingMode.TwoWay);

        public bool On
        {
            get => (bool)GetValue(OnProperty);
            set => SetValue(OnProperty, value);
        }

        public SwitchCell()
        {
            // The caption takes the room, the switch only what it needs.
            RowGrid.ColumnDefinitions[0].Width = GridLength.Star;
            RowGrid.ColumnDefinitions[1].Width = GridLength.Auto;

            var toggle = new Switch();
            Bind(toggle, Switch.IsToggledProperty, nameof(On), BindingMode.TwoWay);
            SetInput(toggle);
        }
    }
}
