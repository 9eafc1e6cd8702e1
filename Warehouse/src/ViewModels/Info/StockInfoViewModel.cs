/*
 * Shows the contents of one warehouse bin, first from the local Realm store and then refreshed
 * from the server. A bin comes from the page's init data or from a scanned barcode. ShowBinInfo
 * sets Bin, lists the cached contents at once, then downloads and re-lists them. When the download
 * fails, the cached list stays on screen, ShowingCachedData is raised, and the error text is kept
 * for ShowConnectionErrorMessageCommand to display. RefreshList nests contents that are inside a
 * container directly beneath that container's row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services;
using Xamarin.Forms;

namespace Warehouse.ViewModels.Info
{
    public class StockInfoViewModel : WarehouseBaseViewModel
    {
        List<BinContent> _binContents;
        Bin _bin;
        ICommand _refreshCommand;
        bool _isRefreshing;
        ICommand _barcodeCommand;
        ICommand _showConnectionErrorMessageCommand;
        /// <summary>
        /// True after a failed download, meaning BinContents still holds what was stored locally.
        /// </summary>
        bool _showingCachedData;
        string _connectionErrorMessage;

        public List<BinContent> BinContents
        {
            get { return _binContents; }
            private set
            {
                if (object.Equals(BinContents, value))
                    return;

                _binContents = value;
                RaisePropertyChanged("BinContents");
            }
        }

        public Bin Bin
        {
            get { return _bin; }
            set
            {
                if (object.Equals(_bin, value))
                    return;
                _bin = value;
                RaisePropertyChanged("Bin");
            }
        }

        public ICommand RefreshCommand
        {
            get { return _refreshCommand; }
            set
            {
                if (object.Equals(_refreshCommand, value))
                    return;
                _refreshCommand = value;
                RaisePropertyChanged("RefreshCommand");
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value) { return; }

                _isRefreshing = value;
                RaisePropertyChanged("IsRefreshing");
            }
        }


        public ICommand BarcodeCommand
        {
            get { return _barcodeCommand; }
            set
            {
                if (object.Equals(_barcodeCommand, value))
                    return;
                _barcodeCommand = value;
                RaisePropertyChanged("BarcodeCommand");
            }
        }

        public ICommand ShowConnectionErrorMessageCommand
        {
            get { return _showConnectionErrorMessageCommand; }
            set
            {
                if (object.Equals(_showConnectionErrorMessageCommand, value))
                    return;

                _showConnectionErrorMessageCommand = value;
                RaisePropertyChanged("ShowConnectionErrorMessageCommand");
            }
        }

        public bool ShowingCachedData
        {
            get { return _showingCachedData; }
            set
            {
                if (_showingCachedData == value) { return; }

                _showingCachedData = value;
                RaisePropertyChanged("ShowingCachedData");
            }
        }

        public string ConnectionErrorMessage
        {
            get { return _connectionErrorMessage; }
            set
            {
                if (string.Equals(_connectionErrorMessage, value, System.StringComparison.Ordinal)) { return; }

                _connectionErrorMessage = value;
                RaisePropertyChanged("ConnectionErrorMessage");
            }
        }

        public StockInfoViewModel()
        {
            // Pull-to-refresh path: no modal loading dialog, so IsRefreshing drives the list's own
            // spinner. force is passed to the download service.
            RefreshCommand = new Command(() => RefreshFromServer(showLoadingIndicator: false, force: true));
            BarcodeCommand = new Command<Barcode>(barcode => OnBarcodeReceived(barcode));
            ShowConnectionErrorMessageCommand = new Command(ShowConnectionErrorMessage);
        }

        public override void Init(object initData)
        {
            // Anything other than a Bin becomes null here.
            var bin = initData as Bin;
            ShowBinInfo(bin);
        }

        void ShowConnectionErrorMessage()
        {
            UserDialogs.Instance.AlertAsync(ConnectionErrorMessage, WarehouseStrings.Error, WarehouseStrings.Accept);
        }

        public async Task ShowBinInfo(Bin bin)
        {
            Bin = bin;
            // Shows stored contents immediately, before the server round trip finishes.
            RefreshList();

            await RefreshFromServer();
        }

        async Task RefreshFromServer(bool showLoadingIndicator = true, bool force = false)
        {
            // Reset on every attempt, so the flag reflects only the latest download.
            ShowingCachedData = false;
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.ShowLoading(WarehouseStrings.Loading);
            }
            // Exactly one indicator is active: the modal dialog when showLoadingIndicator is true,
            // otherwise the IsRefreshing spinner.
            IsRefreshing = !showLoadingIndicator;

            try
            {
                await _services.DownloadBinContents(Bin.LocationCode, Bin.Code, force);
                // The list is re-read from the local store after the download, so the new data
                // comes from there.
                RefreshList();
            }
            catch (System.Exception e)
            {
                ShowingCachedData = true;
                ConnectionErrorMessage = e.Message;
            }

            IsRefreshing = false;
            // Runs after the catch as well, so the loading dialog is closed whether or not the
            // download failed.
            if (showLoadingIndicator)
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        public void RefreshList()
        {
            // Sorting by IsContainer puts non-container rows first (false before true), then
            // orders rows by description.
            var binContents = _realm.All<BinContent>().Where(bc => bc.BinCode == Bin.Code && bc.LocationCode == Bin.LocationCode).OrderBy(bc => bc.IsContainer).ThenBy(bc => bc.Description).ToList();
            // The top level holds every row not inside a container, including the containers
            // themselves.
            var list = binContents.Where(bc => !bc.InsideContainer).ToList();

            // Each nested row is inserted right after its container, and the rows are walked in
            // descending description order. Each insert therefore lands above the ones before it.
            // For example, contents "B" then "A" end up as container, A, B. The container is
            // matched when its SerialNo equals the content's LicensePlateId.
            foreach (var content in binContents.Where(bc => bc.InsideContainer).OrderByDescending(bc => bc.Description).ToList())
            {
                var containerOfContent = list.FirstOrDefault(bc => bc.IsContainer && bc.SerialNo == content.LicensePlateId);
                // With no matching container, IndexOf returns -1, so the row is inserted at
                // position 0.
                var index = list.IndexOf(containerOfContent);

                list.Insert(index + 1, content);
            }

            BinContents = list;
        }

        public async Task OnBarcodeReceived(Barcode barcode)
        {
            var bin = BarcodeHelper.GetBin(barcode);
            // A barcode that does not yield a bin leaves the current bin on screen and shows an
            // unknown-bin error.
            if (bin != null)
            {
                await ShowBinInfo(bin);
            }
            else
            {
                AlertHelper.ShowError(WarehouseStrings.UnknownBinCode);
            }
        }
    }
}
