using System.Windows.Input;
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row with a text field; Return runs ReturnCommand with ReturnCommandParameter.
    /// </summary>
    public class EntryCell : CustomCell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(EntryCell), null, BindingMode.TwoWay);

        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int),
            typeof(EntryCell), int.MaxValue);

        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string),
            typeof(EntryCell));

        public static readonly BindableProperty ReturnTypeProperty = BindableProperty.Create(nameof(ReturnType), typeof(ReturnType),
            typeof(EntryCell), ReturnType.Default);

        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand),
            typeof(EntryCell));

        public static readonly BindableProperty ReturnCommandParameterProperty = BindableProperty.Create(nameof(ReturnCommandParameter), typeof(object),
            typeof(EntryCell));

        protected readonly Entry Entry;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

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

        public EntryCell()
        {
            Entry = new Entry();
            Entry.SetDynamicResource(Entry.TextColorProperty, "DefaultTextColor");
            Entry.SetDynamicResource(Entry.PlaceholderColorProperty, "DefaultPlaceHolderColor");
            Bind(Entry, Entry.TextProperty, nameof(Text), BindingMode.TwoWay);
            Bind(Entry, Entry.MaxLengthProperty, nameof(MaxLength));
            Bind(Entry, Entry.PlaceholderProperty, nameof(Placeholder));
            Bind(Entry, Entry.ReturnTypeProperty, nameof(ReturnType));
            // Entry runs its ReturnCommand on Completed.
            Bind(Entry, Entry.ReturnCommandProperty, nameof(ReturnCommand));
            Bind(Entry, Entry.ReturnCommandParameterProperty, nameof(ReturnCommandParameter));
            SetInput(Entry);
        }
    }

    /// <summary>
    /// An EntryCell whose text is hidden.
    /// </summary>
    public class PasswordCell : EntryCell
    {
        public PasswordCell()
        {
            Entry.IsPassword = true;
        }
    }
}
