/*
 * A reusable bar that shows the current bin, license plate and info text, and lets the user switch
 * between a take and a place action. The owning page sets the bindable properties, and the
 * constructor makes the inner layout bind to the control itself. ToggleActionCommand flips
 * SelectedTakePlaceAction, whose TwoWay mode sends the new value back to the page. The
 * property-changed callback on that property then shows either the TakeAction or the PlaceAction
 * element.
 */
using System;
using System.Windows.Input;
using Warehouse.Controls;
using Warehouse.Models;
using Warehouse.Models.LicensePlates;
using Xamarin.Forms;

namespace Warehouse.Pages.Common
{
    public partial class BinInfoBar : ContentView
    {
        /// <summary>
        /// The one-way properties carry values from the page into the bar and are never written
        /// back.
        /// </summary>
        public static readonly BindableProperty InfoTextProperty =
            BindableProperty.Create(nameof(InfoText), typeof(string), typeof(BinInfoBar),
                default(string), BindingMode.OneWay);

        public static readonly BindableProperty SelectedBinProperty =
            BindableProperty.Create(nameof(SelectedBin), typeof(Bin), typeof(BinInfoBar),
                default(Bin), BindingMode.OneWay);

        public static readonly BindableProperty BinCommandProperty =
            BindableProperty.Create(nameof(BinCommand), typeof(ICommand), typeof(BinInfoBar),
                default(ICommand), BindingMode.OneWay);

        public static readonly BindableProperty BinWarningProperty =
            BindableProperty.Create(nameof(BinWarning), typeof(bool), typeof(BinInfoBar),
                null, BindingMode.OneWay);

        public static readonly BindableProperty BinLoadingProperty =
            BindableProperty.Create(nameof(BinLoading), typeof(bool), typeof(BinInfoBar),
                null, BindingMode.OneWay);

        public static readonly BindableProperty ShowTakePlaceActionProperty =
            BindableProperty.Create(nameof(ShowTakePlaceAction), typeof(bool), typeof(BinInfoBar),
                null, BindingMode.OneWay);

        /// <summary>
        /// TwoWay so a value changed by ToggleAction reaches the binding source. The callback runs
        /// on every SetValue that changes the value, including changes from bindings that skip the
        /// CLR setter.
        /// </summary>
        public static readonly BindableProperty SelectedTakePlaceActionProperty =
            BindableProperty.Create(nameof(SelectedTakePlaceAction), typeof(QuantityPanelActionType),
                typeof(BinInfoBar), null, BindingMode.TwoWay,
                propertyChanged: OnUpdatedSelectedTakePlaceAction);

        public static readonly BindableProperty SelectedLicensePlateProperty =
            BindableProperty.Create(nameof(SelectedLicensePlate), typeof(LicensePlate), typeof(BinInfoBar),
                default(LicensePlate), BindingMode.OneWay);

        public string InfoText
        {
            get => (string)GetValue(InfoTextProperty);
            set
            {
                // Bindings and styles call SetValue directly, so this guard and the extra
                // notification only apply when code assigns through the property. Logic added to
                // any of these setters would not run for bound values.
                if (string.Equals(InfoText, value, StringComparison.Ordinal))
                {
                    return;
                }

                SetValue(InfoTextProperty, value);

                // SetValue already raises a change notification for a new value, so listeners get
                // a second notification with the same name.
                OnPropertyChanged(nameof(InfoText));
            }
        }

        public Bin SelectedBin
        {
            get => (Bin)GetValue(SelectedBinProperty);
            set
            {
                if (Equals(SelectedBin, value))
                {
                    return;
                }

                SetValue(SelectedBinProperty, value);

                OnPropertyChanged(nameof(SelectedBin));
            }
        }

        public LicensePlate SelectedLicensePlate
        {
            get => (LicensePlate)GetValue(SelectedLicensePlateProperty);
            set
            {
                if (Equals(SelectedLicensePlate, value))
                {
                    return;
                }

                SetValue(SelectedLicensePlateProperty, value);

                OnPropertyChanged(nameof(SelectedLicensePlate));
            }
        }

        public ICommand BinCommand
        {
            get => (ICommand)GetValue(BinCommandProperty);
            set
            {
                if (Equals(BinCommand, value))
                {
                    return;
                }

                SetValue(BinCommandProperty, value);

                OnPropertyChanged(nameof(BinCommand));
            }
        }

        public bool BinWarning
        {
            get => (bool)GetValue(BinWarningProperty);
            set
            {
                if (BinWarning == value)
                {
                    return;
                }

                SetValue(BinWarningProperty, value);

                OnPropertyChanged(nameof(BinWarning));
            }
        }

        public bool BinLoading
        {
            get => (bool)GetValue(BinLoadingProperty);
            set
            {
                if (BinLoading == value)
                {
                    return;
                }

                SetValue(BinLoadingProperty, value);

                OnPropertyChanged(nameof(BinLoading));
            }
        }

        public bool ShowTakePlaceAction
        {
            get => (bool)GetValue(ShowTakePlaceActionProperty);
            set
            {
                if (ShowTakePlaceAction == value)
                {
                    return;
                }

                SetValue(ShowTakePlaceActionProperty, value);

                OnPropertyChanged(nameof(ShowTakePlaceAction));
            }
        }

        public QuantityPanelActionType SelectedTakePlaceAction
        {
            get => (QuantityPanelActionType)GetValue(SelectedTakePlaceActionProperty);
            set
            {
                if (SelectedTakePlaceAction == value)
                {
                    return;
                }

                SetValue(SelectedTakePlaceActionProperty, value);

                OnPropertyChanged(nameof(SelectedTakePlaceAction));
            }
        }

        /// <summary>
        /// A plain CLR property, not bindable. It is only meant to be read by the inner layout's
        /// bindings.
        /// </summary>
        private ICommand _toggleActionCommand;
        public ICommand ToggleActionCommand
        {
            get => _toggleActionCommand;
            set
            {
                if (Equals(_toggleActionCommand, value))
                {
                    return;
                }

                _toggleActionCommand = value;
                // With no argument the caller's member name is used, so the notification is raised
                // as ToggleActionCommand.
                OnPropertyChanged();
            }
        }

        public BinInfoBar()
        {
            InitializeComponent();
            // Setting this before the command is assigned means the inner elements see the command
            // through this change notification.
            InnerLayout.BindingContext = this;
            ToggleActionCommand = new Command(ToggleAction);

            // propertyChanged only fires when the value changes, so the default value would never
            // set the visibility. Calling the callback once here syncs it. The null old value is
            // ignored.
            OnUpdatedSelectedTakePlaceAction(this, null, SelectedTakePlaceAction);
        }

        private void ToggleAction()
        {
            // Only Place becomes Take; Take and any other enum value become Place.
            SelectedTakePlaceAction = SelectedTakePlaceAction == QuantityPanelActionType.Place
                ? QuantityPanelActionType.Take
                : QuantityPanelActionType.Place;
        }

        private void UpdateVisibleTakePlaceAction()
        {
            // PlaceAction is always the inverse, so exactly one of the two is visible. A value
            // other than Take or Place shows PlaceAction.
            TakeAction.IsVisible = SelectedTakePlaceAction == QuantityPanelActionType.Take;
            PlaceAction.IsVisible = !TakeAction.IsVisible;
        }

        /// <summary>
        /// Static because BindableProperty callbacks receive the owning object as sender. It
        /// ignores oldValue and newValue and reads the current property instead. A sender that is
        /// not a BinInfoBar is ignored.
        /// </summary>
        public static void OnUpdatedSelectedTakePlaceAction(object sender, object oldValue, object newValue)
        {
            if (sender is BinInfoBar control)
            {
                control.UpdateVisibleTakePlaceAction();
            }
        }
    }
}
