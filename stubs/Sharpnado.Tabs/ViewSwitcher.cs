// Stand-in for Sharpnado.Tabs' ViewSwitcher: a Grid that shows only the child at SelectedIndex.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class ViewSwitcher : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(ViewSwitcher), 0,
                propertyChanged: (bindable, oldValue, newValue) => ((ViewSwitcher)bindable).ShowSelected());

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            ShowSelected();
        }

        private void ShowSelected()
        {
            // The switch is instant here, while the real ViewSwitcher can animate the change when
            // its Animate property is set.
            for (int i = 0; i < Children.Count; i++)
                Children[i].IsVisible = i == SelectedIndex;
        }
    }
}
