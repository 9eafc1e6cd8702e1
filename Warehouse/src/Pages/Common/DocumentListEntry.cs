/*
 * A list-row view that shows one of two subtitle labels, chosen by the bindable Subtitle value.
 * Each change to Subtitle, whether set in code or by a binding, runs OnSubtitleUpdated, which
 * toggles the two labels.
 */
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Xamarin.Forms;

namespace Warehouse.Pages.Common
{
    public partial class DocumentListEntry : ContentView
    {
        public DocumentListEntry()
        {
            InitializeComponent();
            // The default AssignedTo value never triggers OnSubtitleUpdated, so the assigned-on
            // label is hidden here to match that default.
            AssignedOnLabel.IsVisible = false;
        }

        private static void OnSubtitleUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            var item = bindable as DocumentListEntry;
            if (item == null || newValue == null) return;

            var data = (SubtitleValue)newValue;

            // Exactly one label ends up visible for either enum value.
            item.AssignedOnLabel.IsVisible = data == SubtitleValue.AssignedOn;
            item.AssignedUserLabel.IsVisible = data == SubtitleValue.AssignedTo;
        }

        public static readonly BindableProperty SubtitleProperty =
            BindableProperty.Create(nameof(Subtitle), typeof(SubtitleValue), typeof(DocumentListEntry), defaultValue: SubtitleValue.AssignedTo, defaultBindingMode: BindingMode.OneWay, propertyChanged: OnSubtitleUpdated);

        public SubtitleValue Subtitle
        {
            get => (SubtitleValue) GetValue(SubtitleProperty);
            set
            {
                // Returning early on an equal value avoids a redundant store and a second change
                // notification.
                if (Subtitle == value)
                    return;

                SetValue(SubtitleProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
