/*
 * Provides a text-entry row: the Entry made by CreateEntry is bound two-way to Text and one-way to
 * MaxLength, then placed as the cell's input. PasswordCell reuses that Entry and only sets it to
 * hide its characters.
 */
using Xamarin.Forms;

namespace Warehouse.Controls.TableViewCells
{
    /// <summary>
    /// A row with a text field; Return runs ReturnCommand with ReturnCommandParameter.
    /// </summary>
    public class EntryCell : InputCell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(EntryCell), null, BindingMode.TwoWay);

        /// <summary>
        /// The default of int.MaxValue leaves the text length unlimited until MaxLength is set.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int),
            typeof(EntryCell), int.MaxValue);

        /// <summary>
        /// Protected so that a subclass such as PasswordCell can change the Entry after the base
        /// constructor has created it.
        /// </summary>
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

        public EntryCell()
        {
            Entry = CreateEntry();
            Bind(Entry, Entry.TextProperty, nameof(Text), BindingMode.TwoWay);
            Bind(Entry, Entry.MaxLengthProperty, nameof(MaxLength));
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
            // Runs after the EntryCell constructor, so Entry already exists and is bound here.
            Entry.IsPassword = true;
        }
    }
}
