// Stand-in for Sharpnado.Tabs' TabHostView, TabType and tab items: a row of tabs; tapping one selects its index.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public enum TabType
    {
        Fixed
    }

    public abstract class TabItem : ContentView
    {
    }

    public abstract class TabTextItem : TabItem
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(TabTextItem), null);

        protected TabTextItem()
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
            label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            Content = label;
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }

    public class SegmentedTabItem : TabTextItem
    {
    }

    public class TabHostView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), 0, BindingMode.TwoWay);

        private readonly Grid _row = new Grid { ColumnSpacing = 0 };

        public TabHostView()
        {
            Tabs.CollectionChanged += OnTabsChanged;
            Content = _row;
        }

        /// <summary>
        /// This stub stores the value but nothing reads it, so tabs get no segmented frame. The
        /// real TabHostView draws the tabs as a segmented control when this is true.
        /// </summary>
        public bool IsSegmented { get; set; }

        public TabType TabType { get; set; }

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>Lays the tabs out in equal columns (TabType Fixed); a tap on a tab selects it.</summary>
        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _row.Children.Clear();
            _row.ColumnDefinitions.Clear();
            for (int i = 0; i < Tabs.Count; i++)
            {
                TabItem tab = Tabs[i];
                if (tab.GestureRecognizers.Count == 0)
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, args) => SelectedIndex = Tabs.IndexOf(tab);
                    tab.GestureRecognizers.Add(tap);
                }
                _row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _row.Children.Add(tab, i, 0);
            }
        }
    }
}
