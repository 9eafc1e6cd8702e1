/*
 * Base page model for the warehouse screens. It holds a Realm instance and the services helper,
 * and works out the active location from the app settings. Navigation is gated by
 * PageNavigationEnabled: appearing turns it on, and the navigation methods turn it off before they
 * push a page. To show a document, a type and number (or a header) go through a type switch to a
 * generic step that downloads the header's data and then pushes the matching details page model.
 * It also sizes quantity labels, runs the connection wizard as a modal, tracks bin stock loading
 * and asks how a document should be sent.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using FreshMvvm;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Resources;
using Warehouse.Services;
using Warehouse.Services.Nav;
using Warehouse.ViewModels.InboundTransfer;
using Warehouse.ViewModels.Movement;
using Warehouse.ViewModels.OutboundTransfer;
using Warehouse.ViewModels.Pick;
using Warehouse.ViewModels.PurchaseOrder;
using Warehouse.ViewModels.PurchaseReturn;
using Warehouse.ViewModels.PutAway;
using Warehouse.ViewModels.Receipt;
using Warehouse.ViewModels.SalesOrder;
using Warehouse.ViewModels.SalesReturn;
using Warehouse.ViewModels.Settings;
using Warehouse.ViewModels.Settings.ConnectionWizard;
using Warehouse.ViewModels.Shipment;
using Xamarin.Forms;

namespace Warehouse.ViewModels
{
    public abstract class WarehouseBaseViewModel : FreshBasePageModel
    {
        /// <summary>
        /// Width unit per character, used by GetWidthForQuantityLabel for every digit and for the
        /// slash between two quantities.
        /// </summary>
        public const int SlashCharacterWidth = 14;

        /// <summary>
        /// Each page model gets its own Realm from the app configuration when it is constructed,
        /// and every query in this class reads through it.
        /// </summary>
        protected Realm _realm = Realm.GetInstance(App.RealmConfig);
        protected ServicesHelper _services = App.ServicesHelper;

        public static OptionLabels OptionLabels
        {
            get => App.OptionLabels;
            set => App.OptionLabels = value;
        }

        public static PrintingOptions PrintingOptions { get; set; }

        private Location _activeLocation;
        /// <summary>
        /// The location is cached after the first successful lookup, so later reads skip the query
        /// until the setter replaces it.
        /// </summary>
        public Location ActiveLocation
        {
            get
            {
                // Looks up the location whose code matches the stored setting. If the setting is
                // unset or stale, no row matches and the fallback below runs.
                if (_activeLocation is null)
                    _activeLocation = _realm.All<Location>().Where(lc => lc.Code == AppSettings.ActiveLocationCode).FirstOrDefault();

                if (_activeLocation is null)
                {
                    // The fallback takes the location with the lowest code and writes that code
                    // back to the settings, so the next lookup finds it directly. With no
                    // locations at all, both the result and the stored code become null.
                    _activeLocation = _realm.All<Location>().OrderBy(loc => loc.Code).FirstOrDefault();
                    AppSettings.ActiveLocationCode = _activeLocation?.Code;
                }

                return _activeLocation;
            }
            set
            {
                // Assigning the same location does nothing. Null is ignored, so the cached
                // location cannot be cleared through this setter. Any other value raises a change
                // notification and is persisted as the new active code.
                if (Equals(_activeLocation, value))
                    return;

                if (value != null)
                {
                    _activeLocation = value;
                    RaisePropertyChanged(nameof(ActiveLocation));
                    AppSettings.ActiveLocationCode = _activeLocation.Code;
                }
            }
        }

        /// <summary>
        /// Example with maxQuantity 12.5 and includeOutstanding: StringLength gives 3, Max(3, 3) is
        /// 3, and the total is 3*14*2+14 = 98 (two numbers plus a slash). Without outstanding,
        /// Max(3, 5) is 5, giving 70. A null quantity counts as 9999, which is 4 digits, giving 126
        /// with outstanding.
        /// </summary>
        public static int GetWidthForQuantityLabel(decimal? maxQuantity, bool includeOutstanding)
        {
            int numberWidth = StringLength(maxQuantity ?? 9999);
            // Floor on the digit count: at least 3 per number when two numbers share the label,
            // and at least 5 for a single number.
            int separatorAndMargin = includeOutstanding ? 3 : 5;
            numberWidth = Math.Max(numberWidth, separatorAndMargin);

            int totalWidth;
            if (includeOutstanding)
                totalWidth = (numberWidth * SlashCharacterWidth * 2) + SlashCharacterWidth;
            else
                totalWidth = numberWidth * SlashCharacterWidth;

            return totalWidth;
        }

        /// <summary>
        /// Counts integer digits plus fractional digits. The decimal point itself is not counted,
        /// and a number below 1 has no integer digits.
        /// </summary>
        private static int StringLength(decimal number)
        {
            // fix for numbers with decimals
            int postDecimalWidth = 0;
            // Only the first five decimal places are looked at, with trailing zeros trimmed. For
            // 12.5 the fraction becomes 50000, then "5", so one fractional digit.
            decimal remainder = number - Math.Floor(number);
            if (remainder > 0)
                postDecimalWidth = ((int)Math.Floor(remainder * 100000m))
                                    .ToString()
                                    .TrimEnd('0')
                                    .Length;

            int len = postDecimalWidth;
            // Counts integer digits by dividing by 10 until the value drops below 1. For 12.5 the
            // steps are 1.25 and 0.125, so two digits, for a total of 3.
            while (number >= 1)
            {
                number /= 10;
                len++;
            }

            return len;
        }

        /// <summary>
        /// Starts false, so no navigation method acts until the view has appeared once. Each
        /// navigation method clears it before pushing, so repeated taps cannot push a second page.
        /// </summary>
        private bool _pageNavigationEnabled = false;
        protected bool PageNavigationEnabled
        {
            get => _pageNavigationEnabled;
            set
            {
                if (_pageNavigationEnabled == value)
                    return;

                _pageNavigationEnabled = value;
                RaisePropertyChanged(nameof(PageNavigationEnabled));
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Runs each time the page shows again, including when a pushed page is popped, which
            // re-opens navigation from this page.
            PageNavigationEnabled = true;
        }

        /// <summary>
        /// Finds the header by number in the local Realm. If there is no match, FirstOrDefault
        /// yields null and the header overload returns without doing anything. Document types
        /// missing from the switch also do nothing.
        /// </summary>
        public async Task ShowDetailsFor(WarehouseDocType type, string docNo)
        {            
            switch (type)
            {
                case WarehouseDocType.Receipt:
                    ReceiptHeader rHeader = _realm.All<ReceiptHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(rHeader);
                    break;
                case WarehouseDocType.PutAway:
                    PutAwayHeader pawHeader = _realm.All<PutAwayHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(pawHeader);
                    break;
                case WarehouseDocType.Pick:
                    PickHeader pHeader = _realm.All<PickHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(pHeader);
                    break;
                case WarehouseDocType.Movement:
                    MovementHeader mHeader = _realm.All<MovementHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(mHeader);
                    break;
                case WarehouseDocType.Shipment:
                    ShipmentHeader sHeader = _realm.All<ShipmentHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(sHeader);
                    break;
                case WarehouseDocType.SalesOrder:
                    SalesOrderHeader saleHeader = _realm.All<SalesOrderHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(saleHeader);
                    break;
                case WarehouseDocType.SalesReturn:
                    SalesReturnHeader saleRHeader = _realm.All<SalesReturnHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(saleRHeader);
                    break;
                case WarehouseDocType.PurchaseOrder:
                    PurchaseOrderHeader purchHeader = _realm.All<PurchaseOrderHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(purchHeader);
                    break;
                case WarehouseDocType.PurchaseReturn:
                    PurchaseReturnHeader purchRHeader = _realm.All<PurchaseReturnHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(purchRHeader);
                    break;
                case WarehouseDocType.InboundTransfer:
                    InboundTransferHeader tInHeader = _realm.All<InboundTransferHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(tInHeader);
                    break;
                case WarehouseDocType.OutboundTransfer:
                    OutboundTransferHeader tOutHeader = _realm.All<OutboundTransferHeader>().Where(doc => doc.No == docNo).FirstOrDefault();
                    await ShowDetailsFor(tOutHeader);
                    break;
            }
        }
        public async Task ShowDetailsFor(IDocumentHeader doc)
        {
            if (doc is null)
                return;

            // The loading dialog stays up for the whole download and push. A failure is shown as
            // an alert instead of being passed to the caller, and the final HideLoading runs on
            // both paths.
            UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);

            try
            {
                switch (doc)
                {
                    case ReceiptHeader rHeader:
                        await ShowDetailsFor<ReceiptHeader, ReceiptDetailsViewModel>(rHeader);
                        break;
                    case PutAwayHeader pawHeader:
                        await ShowDetailsFor<PutAwayHeader, PutAwayDetailsViewModel>(pawHeader);
                        break;
                    case PickHeader pHeader:
                        await ShowDetailsFor<PickHeader, PickDetailsViewModel>(pHeader);
                        break;
                    case MovementHeader mHeader:
                        await ShowDetailsFor<MovementHeader, MovementDetailsViewModel>(mHeader);
                        break;
                    case ShipmentHeader sHeader:
                        await ShowDetailsFor<ShipmentHeader, ShipmentDetailsViewModel>(sHeader);
                        break;
                    case SalesOrderHeader saleHeader:
                        await ShowDetailsFor<SalesOrderHeader, SalesOrderDetailsViewModel>(saleHeader);
                        break;
                    case SalesReturnHeader saleRHeader:
                        await ShowDetailsFor<SalesReturnHeader, SalesReturnDetailsViewModel>(saleRHeader);
                        break;
                    case PurchaseOrderHeader purchHeader:
                        await ShowDetailsFor<PurchaseOrderHeader, PurchaseOrderDetailsViewModel>(purchHeader);
                        break;
                    case PurchaseReturnHeader purchRHeader:
                        await ShowDetailsFor<PurchaseReturnHeader, PurchaseReturnDetailsViewModel>(purchRHeader);
                        break;
                    case InboundTransferHeader tInHeader:
                        await ShowDetailsFor<InboundTransferHeader, InboundTransferDetailsViewModel>(tInHeader);
                        break;
                    case OutboundTransferHeader tOutHeader:
                        await ShowDetailsFor<OutboundTransferHeader, OutboundTransferDetailsViewModel>(tOutHeader);
                        break;
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                AlertHelper.ShowError(e.Message);
            }

            UserDialogs.Instance.HideLoading();
        }
        /// <summary>
        /// Leaves the flag cleared when the push succeeds, so navigation stays blocked until the
        /// view appears again. If the download reports false, or the download or push throws, the
        /// flag is restored. The rethrow lets the caller show the error.
        /// </summary>
        private async Task ShowDetailsFor<H, V>(H header)
            where H : IDocumentHeader
            where V : WarehouseBaseViewModel
        {
            if (!PageNavigationEnabled)
                return;

            PageNavigationEnabled = false;

            try
            {
                // The pushed details page model receives the header as its init data only after
                // the download returns true.
                if (!await header.DownloadDataFromServer(false))
                {
                    PageNavigationEnabled = true;
                    return;
                }

                await CoreMethods.PushPageModel<V>(header);
            }
            catch
            {
                PageNavigationEnabled = true;
                throw;
            }
        }

        public async Task OpenConnectionWizard()
        {
            // The lock makes the check-and-clear of the flag a single step for callers sharing
            // this instance, so two overlapping calls cannot both open the wizard.
            lock (this)
            {
                if (!PageNavigationEnabled) return;
                PageNavigationEnabled = false;
            }

            // Uses the app's PrimaryColor resource for the wizard bar when it is defined,
            // otherwise a fixed fallback colour.
            Color primaryColor = Application.Current.Resources.TryGetValue("PrimaryColor", out object primColValue)
                                    ? (Color)primColValue
                                    : Color.FromHex("#2196F3");

            Page welcomePage = FreshPageModelResolver.ResolvePageModel<WelcomeViewModel>();
            FreshNavigationContainer wizarNavigationContainer = new FreshNavigationContainer(welcomePage, "wizardNavigation")
            {
                BarBackgroundColor = primaryColor,
                BarTextColor = Color.White
            };

            // The welcome page's model is passed along with the container so the modal keeps track
            // of it. The close handler is attached after the modal has been pushed.
            await CoreMethods.PushNewNavigationServiceModal(wizarNavigationContainer, new FreshBasePageModel[] { welcomePage.GetModel() });
            wizarNavigationContainer.Disappearing += WizarNavigationContainer_Closed;
        }

        /// <summary>
        /// Runs when the wizard container disappears, and ignores senders that are not navigation
        /// containers.
        /// </summary>
        private void WizarNavigationContainer_Closed(object sender, EventArgs e)
        {
            if (!(sender is FreshNavigationContainer fnc))
                return;

            // Block closing fnc while a HTTP request is being executed (ADAL authentication process)
            if (ADALAuthentication.LoginInProcess)
                return;

            fnc.Popped -= WizarNavigationContainer_Closed;
            // After the wizard closes, the active connection settings are reset. For an online
            // server, the cached sign-in is logged out when its account differs from the
            // configured username.
            AppSettings.ResetActiveConnectionSettings();
            if (AppSettings.ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online)
            {
                if (AppSettings.ConnectionSettings.Username != ADALAuthentication.Instance.AuthResult?.UserInfo?.DisplayableId)
                    ADALAuthentication.Instance.Logout();
            }

            // The login page re-runs its appearing logic, which also re-enables navigation. Any
            // other page goes back to the root of its stack.
            if (this is LoginViewModel)
                ViewIsAppearing(this, null);
            else
                CoreMethods.PopToRoot(true);
        }

        public async Task GoToSettings()
        {
            // An empty or whitespace settings password opens settings directly. Otherwise the
            // password page comes first.
            if (string.IsNullOrWhiteSpace(await AppSettings.GetSettingsPassword()))
                await GoToPage<SettingsViewModel>();
            else
                await GoToPage<LoginSettingsViewModel>();
        }

        public async Task GoToPage<T>() where T : FreshBasePageModel
        {
            await GoToPage<T>(null);
        }
        /// <summary>
        /// Uses the same lock-guarded flag as the wizard. Null data chooses the push overload
        /// without init data, so the target page model gets no argument.
        /// </summary>
        public async Task GoToPage<T>(object data) where T : FreshBasePageModel
        {
            lock (this)
            {
                if (!PageNavigationEnabled) return;
                PageNavigationEnabled = false;
            }

            if (data is null)
                await CoreMethods.PushPageModel<T>();
            else
                await CoreMethods.PushPageModel<T>(data);
        }

        private bool _stockWarning = false;
        public bool StockWarning
        {
            get => _stockWarning;
            set
            {
                if (_stockWarning == value)
                    return;

                _stockWarning = value;
                RaisePropertyChanged(nameof(StockWarning));
            }
        }

        private bool _stockLoading;
        public bool StockLoading
        {
            get => _stockLoading;
            set
            {
                if (_stockLoading == value)
                    return;

                _stockLoading = value;
                RaisePropertyChanged(nameof(StockLoading));
            }
        }

        /// <summary>
        /// Does nothing unless the active location requires bins. On success the warning stays
        /// cleared. On any failure, loading ends and the warning is raised instead of the exception
        /// propagating.
        /// </summary>
        public async Task UpdateBinContents(Bin bin)
        {
            if (!ActiveLocation.BinMandatory)
                return;

            try
            {
                StockWarning = false;
                StockLoading = true;

                // Downloads the contents for the bin's location and bin code.
                await _services.DownloadBinContents(bin.LocationCode, bin.Code, false);

                StockLoading = false;
            }
            catch
            {
                StockLoading = false;
                StockWarning = true;
            }
        }

        /// <summary>
        /// The second choice reads as register when the location allows posting, and as finish
        /// otherwise.
        /// </summary>
        public async Task<(bool sendDocument, bool finishAfterSend)> ConfirmSend()
        {
            string finishOrRegisterLbl = ActiveLocation.PostEnabled
                                                            ? WarehouseStrings.SendAndRegister
                                                            : WarehouseStrings.SendAndFinish;

            string option = await CoreMethods.DisplayActionSheet(
                WarehouseStrings.WhatDoYouWantToDo,
                WarehouseStrings.Cancel,
                null,
                WarehouseStrings.Send,
                finishOrRegisterLbl);

            // Send gives (true, false) and the second choice gives (true, true). Cancel, or
            // dismissing the sheet, matches neither label and gives (false, false).
            bool finishAfterSend = option == finishOrRegisterLbl;
            bool sendDocument = option == WarehouseStrings.Send || option == finishOrRegisterLbl;

            return (sendDocument, finishAfterSend);
        }
    }
}
