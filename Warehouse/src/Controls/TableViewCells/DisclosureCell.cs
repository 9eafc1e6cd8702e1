/*
 * Builds a tappable row whose end shows a grey value label followed by a chevron glyph, both
 * placed as the cell's input through SetInput. The value label follows Text, and a tap goes
 * through OnTapped, which runs the base handling first and then Command.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row that leads somewhere: caption, current value (Text) and a chevron; tapping the row
    /// runs Command.
    /// </summary>
    public class DisclosureCell : CustomCell
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(DisclosureCell));

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(DisclosureCell));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public DisclosureCell()
        {
            var value = new Xamarin.Forms.Label
            {
                TextColor = Color.Gray,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            // The label takes its text through Bind from the cell's Text property; long values are
            // cut at the end by TailTruncation.
            Bind(value, Xamarin.Forms.Label.TextProperty, nameof(Text));
            // The chevron is a glyph of the FontAwesomeLight font family, not an image.
            var chevron = new Xamarin.Forms.Label
            {
                Text = "\uf054",
                FontFamily = "FontAwesomeLight",
                TextColor = Color.Gray,
                VerticalTextAlignment = TextAlignment.Center
            };
            SetInput(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { value, chevron }
            });
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            // Command runs with a null parameter, and only when the cell is enabled and
            // CanExecute(null) allows it. With no Command, a tap does only the base handling.
            if (IsEnabled && Command != null && Command.CanExecute(null))
                Command.Execute(null);
        }
    }
}
