/*
 * Shows a subline for a document line. Its bin-or-plate section appears when a bin code is
 * requested or a license plate id is set. Both bindable properties call one visibility routine
 * from their change callbacks, so the section is recalculated whenever either value changes. When
 * the binding context becomes an IDocumentLine, the view binds its tracking row and license plate
 * id to that line.
 */
using System;
using Warehouse.Models.DocumentLines;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Warehouse.Pages.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentLineSubline : ContentView
    {
        /// <summary>
        /// Defaults to false, binds one way, and runs its callback each time the value changes.
        /// </summary>
        public static readonly BindableProperty ShowBinCodeProperty =
            BindableProperty.Create(nameof(ShowBinCode),
                typeof(bool),
                typeof(DocumentLineSubline),
                false,
                BindingMode.OneWay,
                null,
                OnShowBinCodeUpdated);

        public bool ShowBinCode
        {
            get => (bool)GetValue(ShowBinCodeProperty);
            set
            {
                // Returns early on an equal value, so no redundant change notification is raised.
                if (ShowBinCode == value)
                    return;

                SetValue(ShowBinCodeProperty, value);
                OnPropertyChanged(nameof(ShowBinCode));
            }
        }

        public static readonly BindableProperty LicensePlateIdProperty =
            BindableProperty.Create(nameof(LicensePlateId),
                typeof(string),
                typeof(DocumentLineSubline),
                string.Empty,
                BindingMode.OneWay,
                null,
                OnLicensePlateIdUpdated);

        public string LicensePlateId
        {
            get => (string)GetValue(LicensePlateIdProperty);
            set
            {
                // string.Equals treats two nulls as equal. Null and empty differ here, but both
                // hide the plate section.
                if (string.Equals(LicensePlateId, value))
                    return;

                SetValue(LicensePlateIdProperty, value);
                OnPropertyChanged(nameof(LicensePlateId));
            }
        }

        public DocumentLineSubline()
        {
            InitializeComponent();
        }

        private static void OnShowBinCodeUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is DocumentLineSubline control))
                return;

            control.UpdateSelectedBinOrPlateVisibility();
        }

        private static void OnLicensePlateIdUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is DocumentLineSubline control))
                return;

            control.UpdateSelectedBinOrPlateVisibility();
        }

        private void UpdateSelectedBinOrPlateVisibility()
        {
            // Example: ShowBinCode false with LicensePlateId empty hides the whole section. A
            // non-empty id shows the section while the bin label stays hidden.
            SelectedBinOrPlate.IsVisible = ShowBinCode || !string.IsNullOrEmpty(LicensePlateId);
            SelectedBinLabel.IsVisible = ShowBinCode;
        }

        protected override void OnBindingContextChanged()
        {
            // Bindings are set only for IDocumentLine contexts. Any other context leaves bindings
            // made earlier in place.
            if (BindingContext != null && BindingContext is IDocumentLine)
            {
                TrackingInfo.SetBinding(IsVisibleProperty, nameof(IDocumentLine.HasTracking));
                this.SetBinding(LicensePlateIdProperty, nameof(IDocumentLine.SelectedLicensePlateId));
            }

            base.OnBindingContextChanged();
        }
    }
}
