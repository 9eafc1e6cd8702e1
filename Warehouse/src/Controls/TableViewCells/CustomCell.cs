using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// Base of the settings and questionnaire rows: a caption on the left (with " *" when
    /// Required, in red when Error) and the row's input on the right. Subclasses add the input
    /// with SetInput and bind it to their own properties with Bind.
    /// </summary>
    public class CustomCell : ViewCell
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string),
            typeof(CustomCell), null, propertyChanged: OnCaptionChanged);

        public static readonly BindableProperty LabelWidthProperty = BindableProperty.Create(nameof(LabelWidth), typeof(CustomCellLabelWidth),
            typeof(CustomCell), CustomCellLabelWidth.Auto, propertyChanged: OnCaptionChanged);

        public static readonly BindableProperty ErrorProperty = BindableProperty.Create(nameof(Error), typeof(bool),
            typeof(CustomCell), false, propertyChanged: OnCaptionChanged);

        public static readonly BindableProperty RequiredProperty = BindableProperty.Create(nameof(Required), typeof(bool),
            typeof(CustomCell), false, propertyChanged: OnCaptionChanged);

        private static readonly Color ErrorColor = Color.FromHex("#BB0000");

        protected readonly Grid RowGrid;
        private readonly Xamarin.Forms.Label _caption;

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public CustomCellLabelWidth LabelWidth
        {
            get => (CustomCellLabelWidth)GetValue(LabelWidthProperty);
            set => SetValue(LabelWidthProperty, value);
        }

        public bool Error
        {
            get => (bool)GetValue(ErrorProperty);
            set => SetValue(ErrorProperty, value);
        }

        public bool Required
        {
            get => (bool)GetValue(RequiredProperty);
            set => SetValue(RequiredProperty, value);
        }

        /// <summary>
        /// The view that edits the row's value; Focus() moves the focus to it.
        /// </summary>
        protected View Input { get; private set; }

        public CustomCell()
        {
            _caption = new Xamarin.Forms.Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            RowGrid = new Grid
            {
                Padding = new Thickness(15, 5),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            RowGrid.Children.Add(_caption, 0, 0);
            View = RowGrid;
            UpdateCaption();
        }

        public void Focus()
        {
            Input?.Focus();
        }

        protected void SetInput(View input)
        {
            Input = input;
            input.VerticalOptions = LayoutOptions.Center;
            // A disabled row disables its input too.
            Bind(input, VisualElement.IsEnabledProperty, nameof(IsEnabled));
            RowGrid.Children.Add(input, 1, 0);
        }

        /// <summary>
        /// Binds a property of a view inside the cell to a property of the cell itself.
        /// </summary>
        protected void Bind(BindableObject target, BindableProperty targetProperty, string cellProperty, BindingMode mode = BindingMode.OneWay)
        {
            target.SetBinding(targetProperty, new Binding(cellProperty, mode, source: this));
        }

        private static void OnCaptionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((CustomCell)bindable).UpdateCaption();
        }

        private void UpdateCaption()
        {
            _caption.Text = Required ? Label + " *" : Label;
            if (Error)
                _caption.TextColor = ErrorColor;
            else
                _caption.SetDynamicResource(Xamarin.Forms.Label.TextColorProperty, "DefaultTextColor");

            switch (LabelWidth)
            {
                case CustomCellLabelWidth.XSmall:
                    _caption.WidthRequest = 60;
                    break;
                case CustomCellLabelWidth.Small:
                    _caption.WidthRequest = 100;
                    break;
                case CustomCellLabelWidth.Medium:
                    _caption.WidthRequest = 150;
                    break;
                case CustomCellLabelWidth.Big:
                    _caption.WidthRequest = 200;
                    break;
                default:
                    _caption.WidthRequest = -1;
                    break;
            }
        }
    }

    /// <summary>
    /// Base of the rows whose input can be empty and be finished: Placeholder shows while it is
    /// empty, and finishing it (Return in a text field, closing a picker) runs ReturnCommand with
    /// ReturnCommandParameter. ReturnType is the Return key a text field shows.
    /// </summary>
    public class InputCell : CustomCell
    {
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string),
            typeof(InputCell), null, propertyChanged: (b, o, n) => ((InputCell)b).OnPlaceholderChanged());

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType),
            typeof(InputCell), ReturnType.Default);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand),
            typeof(InputCell));

        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object),
            typeof(InputCell));

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public ReturnType ReturnType
        {
            get => (ReturnType)GetValue(ReturnTypeProperty);
            set => SetValue(ReturnTypeProperty, value);
        }

        public ICommand ReturnCommand
        {
            get => (ICommand)GetValue(ReturnCommandProperty);
            set => SetValue(ReturnCommandProperty, value);
        }

        public object ReturnCommandParameter
        {
            get => GetValue(ReturnCommandParameterProperty);
            set => SetValue(ReturnCommandParameterProperty, value);
        }

        /// <summary>
        /// A text field bound to the cell's Placeholder and Return properties; Entry runs its
        /// ReturnCommand on Completed.
        /// </summary>
        protected Entry CreateEntry()
        {
            var entry = new Entry();
            entry.SetDynamicResource(Entry.TextColorProperty, "DefaultTextColor");
            entry.SetDynamicResource(Entry.PlaceholderColorProperty, "DefaultPlaceHolderColor");
            Bind(entry, Entry.PlaceholderProperty, nameof(Placeholder));
            Bind(entry, Entry.ReturnTypeProperty, nameof(ReturnType));
            Bind(entry, Entry.ReturnCommandProperty, nameof(ReturnCommand));
            Bind(entry, Entry.ReturnCommandParameterProperty, nameof(ReturnCommandParameter));
            return entry;
        }

        /// <summary>Runs ReturnCommand with ReturnCommandParameter, as a picker does when it closes.</summary>
        protected void RunReturnCommand()
        {
            if (ReturnCommand != null && ReturnCommand.CanExecute(ReturnCommandParameter))
                ReturnCommand.Execute(ReturnCommandParameter);
        }

        /// <summary>The placeholder as a date or time format: quoted, it prints as it is.</summary>
        protected string PlaceholderFormat => "'" + (Placeholder ?? "").Replace("'", "") + "'";

        protected virtual void OnPlaceholderChanged()
        {
        }
    }
}
