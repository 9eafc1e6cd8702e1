/*
 * Shows a placeholder for an empty list: a view with four child views, each showing its own
 * message, and one bindable property choosing which of them is visible. Five bindable properties
 * hold the list type and the four messages. Each property's change callback copies the new value
 * straight into the child views that InitializeComponent builds from markup. The CLR wrappers skip
 * values equal to the current one, so the callbacks run only on real changes.
 */
using System;
using System.Runtime.CompilerServices;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.Pages.Common
{
    public partial class EmptyList : ContentView
    {
        /// <summary>
        /// The default is EmptyListType.Default, so a fresh control is meant to show NoRecordsView;
        /// OnListTypeUpdated applies a new type to the child views.
        /// </summary>
        public static readonly BindableProperty ListTypeProperty = BindableProperty.Create("ListType", typeof(EmptyListType), typeof(EmptyList), EmptyListType.Default, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnListTypeUpdated);

        /// <summary>
        /// Each message default comes from WarehouseStrings. The TwoWay mode lets a binding push a
        /// value set on the control back to its source.
        /// </summary>
        public static readonly BindableProperty DefaultMessageProperty = BindableProperty.Create("DefaultMessage", typeof(string), typeof(EmptyList), WarehouseStrings.EmptyList, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnDefaultMessageUpdated);

        public static readonly BindableProperty ScanToStartMessageProperty = BindableProperty.Create("ScanToStartMessage", typeof(string), typeof(EmptyList), WarehouseStrings.EmptyListScanItemToStart, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnScanToStartMessageUpdated);

        public static readonly BindableProperty SelectedFiltersMessageProperty = BindableProperty.Create("SelectedFiltersMessage", typeof(string), typeof(EmptyList), WarehouseStrings.NoItemsWithSelectedFilter, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnSelectedFiltersMessageUpdated);

        public static readonly BindableProperty NoAssignedDocumentsMessageProperty = BindableProperty.Create("NoAssignedDocumentsMessage", typeof(string), typeof(EmptyList), WarehouseStrings.EmptyListNoAssignedDocuments, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnNoAssignedDocumentsMessageUpdated);

        public EmptyList()
        {
            // Builds the child views NoRecordsView, ScanToStartView, SelectedFiltersView and
            // NoAssignedDocumentsView that every change callback below writes to.
            InitializeComponent();
        }

        public EmptyListType ListType
        {
            get
            {
                return (EmptyListType)GetValue(ListTypeProperty);
            }
            set
            {
                // Returns early when the value is unchanged, so neither SetValue nor the
                // notification runs.
                if (ListType == value)
                    return;

                SetValue(ListTypeProperty, value);
                // With no argument, the caller member name fills in "ListType" as the property
                // name in the notification.
                OnPropertyChanged();
            }
        }

        public string DefaultMessage
        {
            get
            {
                return (string)GetValue(DefaultMessageProperty);
            }
            set
            {
                // The ordinal comparison is case-sensitive: changing "Empty" to "empty" counts as
                // a change and updates the view.
                if (string.Equals(DefaultMessage, value, StringComparison.Ordinal))
                    return;

                SetValue(DefaultMessageProperty, value);
                OnPropertyChanged();
            }
        }

        public string ScanToStartMessage
        {
            get
            {
                return (string)GetValue(ScanToStartMessageProperty);
            }
            set
            {
                if (string.Equals(ScanToStartMessage, value, StringComparison.Ordinal))
                    return;

                SetValue(ScanToStartMessageProperty, value);
                OnPropertyChanged();
            }
        }

        public string SelectedFiltersMessage
        {
            get
            {
                return (string)GetValue(SelectedFiltersMessageProperty);
            }
            set
            {
                if (string.Equals(SelectedFiltersMessage, value, StringComparison.Ordinal))
                    return;

                SetValue(SelectedFiltersMessageProperty, value);
                OnPropertyChanged();
            }
        }

        public string NoAssignedDocumentsMessage
        {
            get
            {
                return (string)GetValue(NoAssignedDocumentsMessageProperty);
            }
            set
            {
                if (string.Equals(NoAssignedDocumentsMessage, value, StringComparison.Ordinal))
                    return;

                SetValue(NoAssignedDocumentsMessageProperty, value);
                OnPropertyChanged();
            }
        }

        static void OnListTypeUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            // Casts the sender under the name html; any other bindable type is ignored.
            if (!(bindable is EmptyList html))
                return;

            if (!(newValue is EmptyListType emptyListType))
                return;

            // Each flag compares against one enum value. For example, ScanToStart makes
            // ScanToStartView visible and hides the other three views. A type matching none of the
            // four values hides all of them.
            html.NoRecordsView.IsVisible = emptyListType == EmptyListType.Default;
            html.ScanToStartView.IsVisible = emptyListType == EmptyListType.ScanToStart;
            html.SelectedFiltersView.IsVisible = emptyListType == EmptyListType.SelectedFilters;
            html.NoAssignedDocumentsView.IsVisible = emptyListType == EmptyListType.NoAssignedDocuments;
        }

        static void OnDefaultMessageUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is EmptyList html))
                return;

            // A null new value fails the string pattern, so clearing the property leaves the
            // previous text on NoRecordsView.
            if (!(newValue is string SampleColor))
                return;

            html.NoRecordsView.Message = SampleColor;
        }

        static void OnScanToStartMessageUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is EmptyList html))
                return;

            if (!(newValue is string SampleColor))
                return;

            // Same pattern as the default message, but it targets ScanToStartView; null is ignored
            // here too.
            html.ScanToStartView.Message = SampleColor;
        }

        static void OnSelectedFiltersMessageUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is EmptyList html))
                return;

            if (!(newValue is string SampleColor))
                return;

            // Updates only SelectedFiltersView's text; its visibility is left to
            // OnListTypeUpdated.
            html.SelectedFiltersView.Message = SampleColor;
        }

        static void OnNoAssignedDocumentsMessageUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is EmptyList html))
                return;

            if (!(newValue is string SampleColor))
                return;

            // Updates NoAssignedDocumentsView's text whether or not that view is currently
            // visible, so the text is ready when the list type switches to it.
            html.NoAssignedDocumentsView.Message = SampleColor;
        }
    }
}
