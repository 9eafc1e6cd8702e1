/*
 * Builds a menu row in code from two labels, an icon glyph in the icon font and a caption, placed
 * side by side. The Icon and Text change callbacks write straight into those labels. Enabled both
 * gates the tap and switches both labels between two theme colour resources. A tap anywhere on the
 * view goes through OnTapped, which decides whether Command runs.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls
{
    /// <summary>
    /// An entry of a side menu: an icon glyph and a text; tapping it runs Command unless Enabled
    /// is false, in which case it is shown in the disabled colour.
    /// </summary>
    public class SideMenuItem : ContentView
    {
        /// <summary>
        /// The callback writes straight into _icon; the constructor creates that label before any
        /// value can be set, and a default value raises no change.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string),
            typeof(SideMenuItem), null, propertyChanged: (b, o, n) => ((SideMenuItem)b)._icon.Text = (string)n);

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(SideMenuItem), null, propertyChanged: (b, o, n) => ((SideMenuItem)b)._text.Text = (string)n);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(SideMenuItem));

        /// <summary>
        /// The default true raises no change callback, so the constructor calls UpdateColors itself
        /// to apply the enabled colours.
        /// </summary>
        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool),
            typeof(SideMenuItem), true, propertyChanged: (b, o, n) => ((SideMenuItem)b).UpdateColors());

        private readonly Label _icon;
        private readonly Label _text;

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public SideMenuItem()
        {
            _icon = new Label
            {
                FontFamily = "FontAwesomeLight",
                FontSize = 20,
                WidthRequest = 30,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            _text = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10, 12),
                Spacing = 15,
                Children = { _icon, _text }
            };
            // The tap goes through a private command rather than through Command directly, so the
            // Enabled check in OnTapped always applies; a Command built from an action alone can
            // always execute.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
            UpdateColors();
        }

        private void OnTapped()
        {
            // Enabled is separate from IsEnabled: the gesture still fires on a disabled row and
            // the tap is simply ignored. CanExecute is asked with null, the same value the command
            // is run with.
            if (Enabled && Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }

        private void UpdateColors()
        {
            // Dynamic resources, so a theme change at run time recolours both labels without this
            // method running again.
            var colorKey = Enabled ? "SideMenuEntryTextColor" : "SideMenuDisabledEntryTextColor";
            _icon.SetDynamicResource(Label.TextColorProperty, colorKey);
            _text.SetDynamicResource(Label.TextColorProperty, colorKey);
        }
    }
}
