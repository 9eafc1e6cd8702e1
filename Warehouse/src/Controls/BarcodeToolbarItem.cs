/*
 * Gathers barcodes from three sources and passes each one, as a Barcode, to the bound
 * OnBarcodeCommand: hardware scanner events, a manual-entry popup and a ZXing camera page. Open
 * resets the per-session state. It then shows the camera or the popup, depending on
 * AppSettings.UseCameraByDefault. The _dontShowPopupOnCameraScanClose flag decides whether a
 * camera result goes straight to the command or back into the popup's fields. In multi-scan mode,
 * camera results are collected in StackedBarcodes, where they can be reordered or deleted by drag
 * and drop, and accepting sends them in list order. The popup and the camera overlay both use this
 * item as their binding context, so their buttons run the commands built in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Resources;
using ZXing.Net.Mobile.Forms;

namespace Warehouse.Controls
{
    public class BarcodeToolbarItem : ToolbarItem
    {
        /// <summary>
        /// Built on the first ShowPopup and reused while it stays on the popup stack. ClosePopup
        /// sets it back to null, so the next ShowPopup builds a new instance.
        /// </summary>
        BarcodePopup _popupPage;
        /// <summary>
        /// Set only while a camera page exists. ShowCameraScanPage returns early while it is set,
        /// and the page's Disappearing handler clears it.
        /// </summary>
        ZXingScannerPage _zxingScannerPage;
        /// <summary>
        /// When true, a single camera scan goes straight to InvokeCommand and closing the camera
        /// does not reopen the popup. Open (camera by default) and AcceptMultiScan set it.
        /// ShowPopup and CloseCameraAndShowPopup clear it.
        /// </summary>
        bool _dontShowPopupOnCameraScanClose;
        /// <summary>
        /// Guards against subscribing OnBarcodeScanned to the scanners twice, or unsubscribing when
        /// nothing is subscribed.
        /// </summary>
        bool _listeningToScanningEvents;

        Page _parentPage;
        /// <summary>
        /// Walks up the Parent chain to the first Page and caches it. If no Page is found, the
        /// result stays null and the walk is repeated on the next access.
        /// </summary>
        public Page ParentPage
        {
            get
            {
                if (_parentPage == null) {
                    var p = Parent;
                    while (p != null && !(p is Page)) {
                        p = p.Parent;
                    }
                    _parentPage = p as Page;
                }
                return _parentPage;
            }
        }

        /// <summary>
        /// True only when the top of the parent page's navigation stack is that page itself or this
        /// item's camera page. InvokeCommand drops barcodes while any other page is pushed on top.
        /// </summary>
        public bool ScannerActive
        {
            get {
                if (ParentPage == null) {
                    return false;
                }
                var current = ParentPage.Navigation.NavigationStack.LastOrDefault();
                return current == ParentPage || (_zxingScannerPage != null && current == _zxingScannerPage);
            }
        }

        /// <summary>
        /// Receives every delivered Barcode. InvokeCommand calls Execute only when CanExecute
        /// returns true for that barcode.
        /// </summary>
        public static readonly BindableProperty OnBarcodeCommandProperty =
            BindableProperty.Create("OnBarcodeCommand", typeof(ICommand), typeof(BarcodeToolbarItem), null, BindingMode.OneWay);
        public ICommand OnBarcodeCommand
        {
            get => (ICommand)GetValue(OnBarcodeCommandProperty);
            set
            {
                if (Equals(OnBarcodeCommand, value))
                {
                    return;
                }
                SetValue(OnBarcodeCommandProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The item InvokeCommand and OnAcceptPopupValues use to fill ItemNo on barcodes that carry
        /// only tracking data.
        /// </summary>
        public static readonly BindableProperty SelectedItemNoProperty =
            BindableProperty.Create("SelectedItemNo", typeof(string), typeof(BarcodeToolbarItem), null, BindingMode.OneWay);
        public string SelectedItemNo
        {
            get => (string)GetValue(SelectedItemNoProperty);
            set {
                if (string.Equals(SelectedItemNo, value)) {
                    return;
                }
                SetValue(SelectedItemNoProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Copied to VariantCode together with SelectedItemNo; a null value is stored as "".
        /// </summary>
        public static readonly BindableProperty SelectedItemVariantCodeProperty =
            BindableProperty.Create("SelectedItemVariantCode", typeof(string), typeof(BarcodeToolbarItem), null, BindingMode.OneWay);
        public string SelectedItemVariantCode
        {
            get => (string)GetValue(SelectedItemVariantCodeProperty);
            set {
                if (string.Equals(SelectedItemVariantCode, value)) {
                    return;
                }
                SetValue(SelectedItemVariantCodeProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Tracks the torch state as switched by TurnOnFlashlight and TurnOffFlashlight. Both check
        /// it first, and on non-iOS platforms they toggle the torch, so it has to match the real
        /// torch state.
        /// </summary>
        bool flashlightOn = false;
        public bool FlashlightOn
        {
            get => flashlightOn;
            set
            {
                if (flashlightOn == value)
                {
                    return;
                }
                flashlightOn = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// While true, camera results are added to StackedBarcodes and the camera page stays open.
        /// </summary>
        bool multiScanEnabled = false;
        public bool MultiScanEnabled
        {
            get => multiScanEnabled;
            set
            {
                if (multiScanEnabled == value)
                {
                    return;
                }
                multiScanEnabled = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True while AcceptMultiScan is delivering the stacked barcodes.
        /// </summary>
        bool processingMultiScan = false;
        public bool ProcessingMultiScan
        {
            get => processingMultiScan;
            set
            {
                if (processingMultiScan == value)
                {
                    return;
                }
                processingMultiScan = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Null until the first stacked scan. InitConfig, ShowCameraScanPage and CancelMultiScan
        /// set it back to null.
        /// </summary>
        ObservableCollection<Barcode> stackedBarcodes = null;
        public ObservableCollection<Barcode> StackedBarcodes 
        { 
            get => stackedBarcodes;
            set 
            { 
                if (Equals(StackedBarcodes, value)) 
                { 
                    return; 
                } 
            
                stackedBarcodes = value; 
                OnPropertyChanged(); 
            } 
        }

        /// <summary>
        /// Set by the drag command and read by the drop and delete commands. It is not cleared
        /// after a drop.
        /// </summary>
        Barcode draggedBarcode = null;
        public Barcode DraggedBarcode
        {
            get => draggedBarcode;
            set
            {
                if (Equals(draggedBarcode, value))
                {
                    return;
                }

                draggedBarcode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True while the "camera as default" dialog is open. OnCameraScanResult ignores results
        /// during that time, so a scan cannot close the camera behind the dialog.
        /// </summary>
        bool defaultCameraPromptVisible = false;
        public bool DefaultCameraPromptVisible
        {
            get => defaultCameraPromptVisible;
            set
            {
                if (defaultCameraPromptVisible == value)
                {
                    return;
                }

                defaultCameraPromptVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This command and the ones below are plain properties with change notification. The
        /// constructor assigns them, and the popup and overlay bind to them.
        /// </summary>
        ICommand acceptPopupCommand = null;
        public ICommand AcceptPopupCommand
        {
            get => acceptPopupCommand;
            set
            {
                if (Equals(acceptPopupCommand, value))
                {
                    return;
                }

                acceptPopupCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand cancelPopupCommand = null;
        public ICommand CancelPopupCommand
        {
            get => cancelPopupCommand;
            set
            {
                if (Equals(cancelPopupCommand, value))
                {
                    return;
                }

                cancelPopupCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand clearPopupCommand = null;
        public ICommand ClearPopupCommand
        {
            get => clearPopupCommand;
            set
            {
                if (Equals(clearPopupCommand, value))
                {
                    return;
                }

                clearPopupCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand toggleTrackingCommand = null;
        public ICommand ToggleTrackingCommand
        {
            get => toggleTrackingCommand;
            set
            {
                if (Equals(toggleTrackingCommand, value))
                {
                    return;
                }

                toggleTrackingCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand scanPhotoCommand = null;
        public ICommand ScanPhotoCommand
        {
            get => scanPhotoCommand;
            set
            {
                if (Equals(scanPhotoCommand, value))
                {
                    return;
                }

                scanPhotoCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand toggleFlashLightCommand = null;
        public ICommand ToggleFlashLightCommand
        {
            get => toggleFlashLightCommand;
            set
            {
                if (Equals(toggleFlashLightCommand, value))
                {
                    return;
                }

                toggleFlashLightCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand closeScanPhotoPageCommand = null;
        public ICommand CloseScanPhotoPageCommand
        {
            get => closeScanPhotoPageCommand;
            set
            {
                if (Equals(closeScanPhotoPageCommand, value))
                {
                    return;
                }

                closeScanPhotoPageCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand startMultiScanCommand = null;
        public ICommand StartMultiScanCommand
        {
            get => startMultiScanCommand;
            set
            {
                if (Equals(startMultiScanCommand, value))
                {
                    return;
                }

                startMultiScanCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand acceptMultiScanCommand = null;
        public ICommand AcceptMultiScanCommand
        {
            get => acceptMultiScanCommand;
            set
            {
                if (Equals(acceptMultiScanCommand, value))
                {
                    return;
                }

                acceptMultiScanCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand cancelMultiScanCommand = null;
        public ICommand CancelMultiScanCommand
        {
            get => cancelMultiScanCommand;
            set
            {
                if (Equals(cancelMultiScanCommand, value))
                {
                    return;
                }

                cancelMultiScanCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand onDropStackedBarcodeCommand = null;
        public ICommand OnDropStackedBarcodeCommand
        {
            get => onDropStackedBarcodeCommand;
            set
            {
                if (Equals(onDropStackedBarcodeCommand, value))
                {
                    return;
                }

                onDropStackedBarcodeCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand onDragStackedBarcodeCommand = null;
        public ICommand OnDragStackedBarcodeCommand
        {
            get => onDragStackedBarcodeCommand;
            set
            {
                if (Equals(onDragStackedBarcodeCommand, value))
                {
                    return;
                }

                onDragStackedBarcodeCommand = value;
                OnPropertyChanged();
            }
        }

        ICommand onDropDeleteStackedBarcodeCommand = null;
        public ICommand OnDropDeleteStackedBarcodeCommand
        {
            get => onDropDeleteStackedBarcodeCommand;
            set
            {
                if (Equals(onDropDeleteStackedBarcodeCommand, value))
                {
                    return;
                }

                onDropDeleteStackedBarcodeCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// A changed value (ordinal comparison) is re-parsed on every set, so appending scanned
        /// text re-evaluates the whole string and may overwrite the lot, serial and expiration
        /// fields.
        /// </summary>
        string _manualBarcode;
        public string ManualBarcode
        {
            get => _manualBarcode;
            set
            {
                if (string.Equals(_manualBarcode, value, StringComparison.Ordinal)) {
                    return;
                }
                _manualBarcode = value;
                OnPropertyChanged();
                UpdateManualTrackingFromBarcode(_manualBarcode);
            }
        }

        /// <summary>
        /// Filled by typing or by AssignTextToPopup. In OnAcceptPopupValues a non-empty value
        /// overrides the lot parsed from the barcode.
        /// </summary>
        string manualLotNo;
        public string ManualLotNo
        {
            get => manualLotNo;
            set {
                if (string.Equals(manualLotNo, value, StringComparison.Ordinal)) {
                    return;
                }
                manualLotNo = value;
                OnPropertyChanged();
            }
        }

        string manualSerialNo;
        public string ManualSerialNo
        {
            get => manualSerialNo;
            set
            {
                if (string.Equals(manualSerialNo, value, StringComparison.Ordinal))
                {
                    return;
                }
                manualSerialNo = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// OnAcceptPopupValues reads this as six characters of two-digit year, month and day, or
        /// else as a date in DefaultThreadCurrentCulture.
        /// </summary>
        string manualExpirationDate;
        public string ManualExpirationDate
        {
            get => manualExpirationDate;
            set
            {
                if (string.Equals(manualExpirationDate, value, StringComparison.Ordinal))
                {
                    return;
                }
                manualExpirationDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Chooses which manual field AssignTextToPopup appends scanned text to. The popup binds
        /// its ActiveScanningValueProperty to ActiveScanningValue.
        /// </summary>
        public enum ScanningValue
        {
            Default,
            SerialNo,
            LotNo,
            ExpirationDate
        }

        ScanningValue activeScanningValue = ScanningValue.Default;
        public ScanningValue ActiveScanningValue
        {
            get => activeScanningValue; 
            set
            {
                if (activeScanningValue == value)
                {
                    return;
                }

                activeScanningValue = value;
                OnPropertyChanged();
            }
        }

        /**
         * This directly uses the AppSettings Property
         */
        public bool UseTracking
        {
            // Reads the setting on each access. A change notification is raised only when the
            // value is changed through this property.
            get => AppSettings.ShowTrackingInBarcodeDialog;
            set {
                if (UseTracking == value) {
                    return;
                }
                AppSettings.ShowTrackingInBarcodeDialog = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Asks the camera helper on every read; the result is not cached.
        /// </summary>
        public bool CameraAvailable => CameraHelper.IsCameraAvailable();
        private ICameraHelper _cameraHelper;
        /// <summary>
        /// Resolved from DependencyService on first use and cached after that.
        /// </summary>
        public ICameraHelper CameraHelper {
            get {
                if (_cameraHelper == null) {
                    _cameraHelper = Xamarin.Forms.DependencyService.Get<ICameraHelper>();
                }
                return _cameraHelper;
            }
        }

        /// <summary>
        /// Each command wraps one private method below. Async ones go through AsyncCommand, and the
        /// drag and drop ones take the Barcode they were bound to.
        /// </summary>
        public BarcodeToolbarItem()
        {
            InitConfig();

            CancelPopupCommand = new MvvmHelpers.Commands.AsyncCommand(ClosePopup);
            ClearPopupCommand = new MvvmHelpers.Commands.Command(ClearManualFields);
            ScanPhotoCommand = new MvvmHelpers.Commands.AsyncCommand(ShowCameraScanPage);
            ToggleTrackingCommand = new MvvmHelpers.Commands.Command(ToggleTrackingFields);
            AcceptPopupCommand = new MvvmHelpers.Commands.AsyncCommand(OnAcceptPopupValues);
            ToggleFlashLightCommand = new MvvmHelpers.Commands.AsyncCommand(ToggleFlashlight);
            CloseScanPhotoPageCommand = new MvvmHelpers.Commands.AsyncCommand(CloseCameraAndShowPopup);
            StartMultiScanCommand = new MvvmHelpers.Commands.Command(StartMultiScan);
            CancelMultiScanCommand = new MvvmHelpers.Commands.Command(CancelMultiScan);
            AcceptMultiScanCommand = new MvvmHelpers.Commands.Command(AcceptMultiScan);
            OnDragStackedBarcodeCommand = new MvvmHelpers.Commands.Command<Barcode>(OnStackedBarcodeDrag);
            OnDropStackedBarcodeCommand = new MvvmHelpers.Commands.Command<Barcode>(OnStackedBarcodeDrop);
            OnDropDeleteStackedBarcodeCommand = new MvvmHelpers.Commands.Command(OnStackedBarcodeDelete);
            IconImageSource = new FontImageSource()
            {
                FontFamily = "FontAwesomeLight",
                Glyph = "\uF464",
                Size = 20,
                Color = Color.White
            };
        }

        /// <summary>
        /// Resets session state so each Open starts in single-scan mode, with no stack, the default
        /// target field and empty manual fields. FlashlightOn = false only resets the flag; it does
        /// not switch the torch.
        /// </summary>
        private void InitConfig() {
            _dontShowPopupOnCameraScanClose = false;
            StackedBarcodes = null;
            ActiveScanningValue = ScanningValue.Default;
            MultiScanEnabled = false;
            ProcessingMultiScan = false;
            FlashlightOn = false;
            ClearManualFields();
        }

        protected override void OnClicked()
        {
            // OnClicked returns void, so Open is started without awaiting it.
            Open();
        }

        /// <summary>
        /// Example: with UseCameraByDefault true, a single camera scan goes straight to the command
        /// and no popup follows. With it false, the popup opens first.
        /// </summary>
        public async Task Open()
        {
            InitConfig();
            if (AppSettings.UseCameraByDefault)
            {
                // Set before ShowCameraScanPage. If camera access is denied, that method falls
                // back to ShowPopup, which sets the flag back to false.
                _dontShowPopupOnCameraScanClose = true;
                await ShowCameraScanPage();
            }
            else
            {
                await ShowPopup();
            }
        }

        /// <summary>
        /// While the popup is open, hardware scans fill its fields. Otherwise they go straight to
        /// the page's command; a popup closed by Back is no longer on the popup stack.
        /// </summary>
        private void OnBarcodeScanned(object sender, EventArgs args)
        {
            // The cast assumes every scanner raises BarcodeScanned with a BarcodeEventArgs.
            var barcodeArgs = (BarcodeEventArgs)args;
            var barcode = new Barcode(barcodeArgs.Barcode, barcodeArgs.Type);
            if (_popupPage == null || !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(_popupPage))
            {
                InvokeCommand(barcode);
            }
            else
            {
                AssignTextToPopup(barcode.Value);
            }
        }

        /// <summary>
        /// Fills ItemNo and VariantCode from the selected item when the barcode has a lot or serial
        /// number, an item is selected, and either the value is empty or encoded data lacks an item
        /// number. Example: a barcode with lot "L1", empty value and SelectedItemNo "1000" gets
        /// ItemNo "1000". The barcode is then silently dropped unless ScannerActive is true and the
        /// command accepts it.
        /// </summary>
        private void InvokeCommand(Barcode barcode) {
            if (barcode.HasLotOrSerialNo && !string.IsNullOrEmpty(SelectedItemNo)) {
                if (string.IsNullOrEmpty(barcode.Value) || (barcode.IncludesEncodedData && string.IsNullOrEmpty(barcode.ItemNo))) {
                    barcode.ItemNo = SelectedItemNo;
                    barcode.VariantCode = SelectedItemVariantCode ?? "";
                }
            }
            if (ScannerActive && OnBarcodeCommand != null && OnBarcodeCommand.CanExecute(barcode)) {
                OnBarcodeCommand.Execute(barcode); 
            } else {
                return;
            }
        }

        private async Task ShowPopup()
        {
            // Clearing the flag means a camera page opened from this popup returns its result to
            // the popup.
            _dontShowPopupOnCameraScanClose = false;
            if (_popupPage == null)
            {
                _popupPage = new BarcodePopup {
                    BindingContext = this
                };
                // Lets the popup follow which field scanned text goes into.
                _popupPage.SetBinding(BarcodePopup.ActiveScanningValueProperty, nameof(ActiveScanningValue));
            }
            // The popup is pushed only once while it is on the stack.
            if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(_popupPage))
            {
                return;
            }
            await ParentPage.Navigation.PushPopupAsync(_popupPage);
        }

        /// <summary>
        /// Removes the popup only if it is still on the popup stack. _popupPage is always nulled,
        /// so a popup closed by Back is also rebuilt on the next ShowPopup.
        /// </summary>
        private async Task ClosePopup()
        {
            if (_popupPage != null && Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(_popupPage))
            {
                await ParentPage.Navigation.RemovePopupPageAsync(_popupPage);
            }
            _popupPage = null;
        }

        /// <summary>
        /// Appends scanned text to the field chosen by ActiveScanningValue, unless that field
        /// already ends with it. Example: ManualBarcode "ABC" plus scan "DEF" gives "ABCDEF", and a
        /// second "DEF" leaves it unchanged. The default label shares the first case, so any other
        /// enum value appends nothing.
        /// </summary>
        private void AssignTextToPopup(string text)
        {
            switch (ActiveScanningValue)
            {
                default:
                case ScanningValue.Default when ManualBarcode.EndsWith(text):
                    return;
                case ScanningValue.Default:
                    ManualBarcode += text;
                    return;
                case ScanningValue.SerialNo when ManualSerialNo.EndsWith(text):
                    return;
                case ScanningValue.SerialNo:
                    ManualSerialNo += text;
                    return;
                case ScanningValue.LotNo when ManualLotNo.EndsWith(text):
                    return;
                case ScanningValue.LotNo:
                    ManualLotNo += text;
                    return;
                case ScanningValue.ExpirationDate when ManualExpirationDate.EndsWith(text):
                    return;
                case ScanningValue.ExpirationDate:
                    ManualExpirationDate += text;
                    return;
            }
        }

        /// <summary>
        /// The barcode is cleared first. Its empty value makes UpdateManualTrackingFromBarcode
        /// return early, so the other fields are then cleared plainly.
        /// </summary>
        private void ClearManualFields()
        {
            ManualBarcode = "";
            ManualExpirationDate = "";
            ManualLotNo = "";
            ManualSerialNo = "";
        }

        private void ToggleTrackingFields()
        {
            UseTracking = !UseTracking;
        }

        /// <summary>
        /// On iOS, popup removal finishes before the barcode is delivered. On other platforms,
        /// removal is started and the method goes on without waiting.
        /// </summary>
        private async Task OnAcceptPopupValues()
        {
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                await ClosePopup();
            }
            else 
            {
                ClosePopup();
            }

            // Example: barcode empty, SelectedItemNo "1000", lot "L1" gives a barcode for item
            // "1000" with lot "L1". With no barcode and no selected item or tracking, nothing is
            // delivered.
            bool useSelectedItemWithManualTracking = false;
            var hasTracking = !string.IsNullOrEmpty(ManualSerialNo) || !string.IsNullOrEmpty(ManualLotNo);
            if (string.IsNullOrEmpty(ManualBarcode) && !string.IsNullOrEmpty(SelectedItemNo) &&
                hasTracking)
            {
                // User used manual tracking input without barcode -> lookup item based on other criteria
                useSelectedItemWithManualTracking = true;
            }

            if (!string.IsNullOrEmpty(ManualBarcode) || useSelectedItemWithManualTracking)
            {
                var barcode = new Barcode(ManualBarcode);
                if (useSelectedItemWithManualTracking)
                {
                    barcode.ItemNo = SelectedItemNo;
                    barcode.VariantCode = SelectedItemVariantCode ?? "";
                }
                // Typed serial and lot numbers override the ones parsed from the barcode; empty
                // fields keep the parsed values.
                barcode.SerialNo = string.IsNullOrEmpty(ManualSerialNo) ? barcode.SerialNo : ManualSerialNo;
                barcode.LotNo = string.IsNullOrEmpty(ManualLotNo) ? barcode.LotNo : ManualLotNo;

                if (!string.IsNullOrEmpty(ManualExpirationDate))
                {
                    // Six characters are tried first as two-digit year, month and day. Otherwise a
                    // culture parse is tried. If both fail, the date parsed from the barcode
                    // stays.
                    if (ManualExpirationDate.Length == 6 &&
                        DateTimeOffset.TryParseExact(ManualExpirationDate, "yyMMdd", CultureInfo.InvariantCulture,
                            DateTimeStyles.AssumeUniversal, out var dtValue))
                    {
                        barcode.ExpirationDate = dtValue;
                    }
                    else if (DateTimeOffset.TryParse(ManualExpirationDate, CultureInfo.DefaultThreadCurrentCulture, DateTimeStyles.AssumeUniversal, out var dtValue2))
                    {
                        barcode.ExpirationDate = dtValue2;
                    }
                }
                InvokeCommand(barcode);
            }
        }

        /// <summary>
        /// Parses the text and copies tracking data only when the barcode carries some. A plain
        /// item barcode therefore leaves typed lot or serial values alone. When data is copied,
        /// missing values become "", which replaces anything typed earlier.
        /// </summary>
        private void UpdateManualTrackingFromBarcode(string barcodeTxt)
        {
            if (string.IsNullOrEmpty(barcodeTxt))
            {
                return;
            }

            var barcode = new Barcode(barcodeTxt);

            if (barcode.IncludesEncodedData || barcode.HasLotOrSerialNo || barcode.ExpirationDate.HasValue)
            {
                // Only update barcode tracking than it has tracking information
                ManualLotNo = barcode.LotNo ?? "";
                ManualSerialNo = barcode.SerialNo ?? "";
                // The date is written in the "d" short date format so the culture parse in
                // OnAcceptPopupValues can read it back.
                ManualExpirationDate = barcode.ExpirationDate.HasValue ?
                    $"{barcode.ExpirationDate:d}" : "";
            }
        }

        /// <summary>
        /// Without camera access, shows a warning and falls back to the popup. While a camera page
        /// already exists, nothing happens. Otherwise the stack is cleared and a new scanner page
        /// is built, with GS1 parsing taken from AppSettings.Enabled128 and an overlay bound to
        /// this item.
        /// </summary>
        private async Task ShowCameraScanPage()
        {
            if (!(await CameraHelper.CheckCameraAccess())) {
                AlertHelper.ShowWarning(WarehouseStrings.NoCameraAccess);
                await ShowPopup();
                return;
            }

            if (_zxingScannerPage != null) {
                return;
            }

            StackedBarcodes = null;

            var options = new ZXing.Mobile.MobileBarcodeScanningOptions
            {
                AssumeGS1 = AppSettings.Enabled128
            };
            var scanPage = new BarcodeCameraOverlay();
            scanPage.BindingContext = this;
            _zxingScannerPage = new ZXingScannerPage(options, scanPage);
            _zxingScannerPage.Title = WarehouseStrings.Camera;
            // These handlers are detached again in OnCameraScanDissapearing, which also nulls the
            // page.
            _zxingScannerPage.OnScanResult += OnCameraScanResult;
            _zxingScannerPage.Disappearing += OnCameraScanDissapearing;

            // Takes the popup off the popup stack before the camera is pushed. _popupPage becomes
            // null, so a later ShowPopup builds a fresh one.
            await ClosePopup();

            // The camera page is pushed on the application's main page navigation, not on
            // ParentPage's.
            await Application.Current.MainPage.Navigation.PushAsync(_zxingScannerPage);

            // Ask for default activation after 1st push
            await AskForCameraDefault();
        }

        /// <summary>
        /// Clears the flag, so closing the camera leads back to the popup rather than to the
        /// command.
        /// </summary>
        private async Task CloseCameraAndShowPopup()
        {
            _dontShowPopupOnCameraScanClose = false;
            await CloseCameraScanPage();
            await ShowPopup();
        }

        /// <summary>
        /// Pops the top page of the main navigation whenever a camera page exists. Cleanup happens
        /// in the Disappearing handler, not here.
        /// </summary>
        private async Task CloseCameraScanPage()
        {
            if (_zxingScannerPage == null) {
                return;
            }
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        /// <summary>
        /// Asks only once. The question is marked as asked whatever the answer, and the answer
        /// becomes the new default.
        /// </summary>
        private async Task AskForCameraDefault() 
        {
            if (AppSettings.UseCameraByDefaultAsked || AppSettings.UseCameraByDefault) {
                return;
            }

            // While this is true, camera results are ignored so the dialog cannot be bypassed by a
            // scan.
            DefaultCameraPromptVisible = true;
            var confirm = await UserDialogs.Instance.ConfirmAsync(WarehouseStrings.UseCameraAsDefaultQstDetails, WarehouseStrings.UseCameraAsDefaultQstTitle, WarehouseStrings.Yes, WarehouseStrings.No);
            
            AppSettings.UseCameraByDefaultAsked = true;
            AppSettings.UseCameraByDefault = confirm;
            DefaultCameraPromptVisible = false;
        }

        private void OnCameraScanResult(ZXing.Result result)
        {
            if (DefaultCameraPromptVisible) {
                return;
            }
            // Line breaks are removed from the decoded text before it is parsed.
            var rawText = (result?.Text).Replace("\n", "");
            var barcode = new Barcode(rawText);
            if (MultiScanEnabled) {
                // Stacking runs on the main thread because the overlay's list is bound to
                // StackedBarcodes.
                Device.BeginInvokeOnMainThread(() => StackBarcode(barcode));
            } else {
                // Stopping the scan at once keeps further frames from producing more results
                // before the page closes.
                _zxingScannerPage.IsScanning = false;

                Device.BeginInvokeOnMainThread(async () => {
                    if (_dontShowPopupOnCameraScanClose)
                    {
                        await CloseCameraScanPage();
                        InvokeCommand(barcode);
                    }
                    else
                    {
                        await CloseCameraScanPage();

                        await ShowPopup();
                        AssignTextToPopup(barcode.Value);
                    }
                });
            }
        }

        /// <summary>
        /// Creates the stack on first use and skips values already in it. Example: scans "A", "B",
        /// "A" give [A, B].
        /// </summary>
        private void StackBarcode(Barcode barcode) {
            if (StackedBarcodes == null) {
                StackedBarcodes = new ObservableCollection<Barcode>();
            }

            // we dont want scanning exceptions when the same scan happens multiple times
            if (StackedBarcodes.Any(bc => bc.Value == barcode.Value)) {
                return;
            }

            StackedBarcodes.Add(barcode);
        }

        /// <summary>
        /// Runs when the camera page leaves the screen by any route. It turns the torch off without
        /// awaiting and detaches the handlers. It nulls the page so ShowCameraScanPage can build a
        /// new one, and reopens the popup unless the flag says otherwise.
        /// </summary>
        private void OnCameraScanDissapearing(object obj, EventArgs args)
        {
            if (_zxingScannerPage == null)
            {
                return;
            }
            TurnOffFlashlight();
            _zxingScannerPage.OnScanResult -= OnCameraScanResult;
            _zxingScannerPage.Disappearing -= OnCameraScanDissapearing;
            _zxingScannerPage = null;

            if (!_dontShowPopupOnCameraScanClose)
            {
                ShowPopup();
            }
        }

        /// <summary>
        /// Picks the direction from FlashlightOn, so the flag must match the hardware.
        /// </summary>
        private async Task ToggleFlashlight()
        {
            if (FlashlightOn)
            {
                await TurnOffFlashlight();
            }
            else
            {
                await TurnOnFlashlight();
            }
        }

        /// <summary>
        /// iOS uses Xamarin.Essentials Flashlight. Other platforms use the scanner page's
        /// ToggleTorch, which flips the torch, so the FlashlightOn check is what keeps it from
        /// turning the torch back on.
        /// </summary>
        private async Task TurnOffFlashlight()
        {
            if (!FlashlightOn) { 
                return;
            }
            if (Device.RuntimePlatform == "iOS")
            {
                await Flashlight.TurnOffAsync();
            }
            else
            {
                _zxingScannerPage?.ToggleTorch();
            }
            FlashlightOn = false;
        }

        /// <summary>
        /// Same split as TurnOffFlashlight. On non-iOS platforms this needs an open camera page to
        /// toggle.
        /// </summary>
        private async Task TurnOnFlashlight()
        {
            if (FlashlightOn) {
                return;
            }
            if (Device.RuntimePlatform == "iOS")
            {
                await Flashlight.TurnOnAsync();
            }
            else
            {
                _zxingScannerPage.ToggleTorch();
            }
            FlashlightOn = true;
        }

        /// <summary>
        /// Only switches the mode; later camera results are stacked.
        /// </summary>
        private void StartMultiScan()
        {
            MultiScanEnabled = true;    
        }

        /// <summary>
        /// With an empty stack, it only leaves multi-scan mode and the camera stays open.
        /// Otherwise, on the main thread, it closes the camera without reopening the popup. It then
        /// sends the barcodes in list order, the order the user arranged by dragging.
        /// </summary>
        private void AcceptMultiScan()
        {
            if (StackedBarcodes == null || StackedBarcodes.Count() == 0)
            {
                MultiScanEnabled = false;
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                ProcessingMultiScan = true;
                _dontShowPopupOnCameraScanClose = true;
                await CloseCameraScanPage();

                try
                {
                    // we remove the exceptions while scanning, since scanning can be
                    // randomly wrong
                    BarcodeHelper.DisableTrackingWarnings = true;
                    // Example: for [A, B, C], A and B are sent with warnings disabled and C with
                    // them enabled. Stacked values are distinct, so only the last entry matches
                    // lastBarcode.
                    var lastBarcode = StackedBarcodes.Last();
                    foreach (var barcode in StackedBarcodes)
                    {
                        if (barcode == lastBarcode) {
                            BarcodeHelper.DisableTrackingWarnings = false;
                        }
                        InvokeCommand(barcode);
                    }
                }
                finally
                {
                    // The flags are reset even if a command throws.
                    ProcessingMultiScan = false;
                    MultiScanEnabled = false;
                    // just to make sure that this property is really set off
                    BarcodeHelper.DisableTrackingWarnings = false;
                }
            });
        }

        /// <summary>
        /// Throws the stacked scans away. The camera page stays open in single-scan mode.
        /// </summary>
        private void CancelMultiScan()
        {
            StackedBarcodes = null;
            MultiScanEnabled = false;
        }

        /// <summary>
        /// Records which stacked barcode is being dragged. The barcode is also written to the
        /// console.
        /// </summary>
        private void OnStackedBarcodeDrag(Barcode barcode)
        {
            Console.WriteLine(barcode);
            DraggedBarcode = barcode;
        }

        /// <summary>
        /// Moves the dragged barcode to the target's position, ahead of the target. Example: [A, B,
        /// C], drag A onto C: removing A gives [B, C], C's index is 1, giving [B, A, C]. Dropping
        /// onto the dragged item itself finds index -1, so it goes to the front.
        /// </summary>
        private void OnStackedBarcodeDrop(Barcode barcode)
        {
            if (DraggedBarcode == null)
            {
                return;
            }
            StackedBarcodes.Remove(DraggedBarcode);
            var idx = StackedBarcodes.IndexOf(barcode);
            if (idx < 0) {
                idx = 0;
            }
            StackedBarcodes.Insert(idx, DraggedBarcode);
        }

        /// <summary>
        /// Removes the barcode recorded by the drag command from the stack.
        /// </summary>
        private void OnStackedBarcodeDelete()
        {
            if (DraggedBarcode == null)
            {
                return;
            }
            StackedBarcodes.Remove(DraggedBarcode);
        }

        /// <summary>
        /// Subscribes to the hardware scanners while a binding context is set and unsubscribes when
        /// it is cleared or its page is popped. The flag prevents double subscription. Only scanners
        /// listed in App.BarcodeScanners at that moment are subscribed.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (BindingContext == null)
            {
                StopListeningToScanningEvents();
            }
            else
            {
                StartListeningToScanningEvents();
            }
            base.OnBindingContextChanged();
        }

        /// <summary>
        /// Unsubscribes from the scanners listed in App.BarcodeScanners at this moment and clears
        /// the flag.
        /// </summary>
        private void StopListeningToScanningEvents()
        {
            if (!_listeningToScanningEvents) {
                return;
            }

            foreach (var scanner in App.BarcodeScanners) {
                scanner.BarcodeScanned -= OnBarcodeScanned;
            }
            _listeningToScanningEvents = false;
        }

        /// <summary>
        /// The flag is set after subscribing, so a second call while subscribed returns at once.
        /// </summary>
        private void StartListeningToScanningEvents()
        {
            if (_listeningToScanningEvents) {
                return;
            }

            foreach (var scanner in App.BarcodeScanners) {
                scanner.BarcodeScanned += OnBarcodeScanned;
            }
            // A popped page keeps its binding context, so the scanners let it go when its page
            // model hears that it was popped.
            if (BindingContext is FreshMvvm.FreshBasePageModel pageModel) {
                pageModel.PageWasPopped += (sender, e) => StopListeningToScanningEvents();
            }
            _listeningToScanningEvents = true;
        }

    }
}
