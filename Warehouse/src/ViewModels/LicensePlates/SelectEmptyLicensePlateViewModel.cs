/*
 * Lets the user pick a license plate that sits in an empty bin, filtered by plate type, and
 * returns it to the previous page model when this page is popped. Plates are always read from the
 * local _realm store; a server download only refreshes that store, and the list is then queried
 * again. A static timestamp shared by all instances limits how often construction starts a full
 * download, and DownloadActive stops two full downloads from overlapping.
 * Show/HideLoadingListIndicator drive both the spinner and UpdateFromServerEnabled, so the spinner
 * also acts as a lock on per-type refreshes. A scanned barcode can jump straight to a single plate
 * and its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Helpers;
using Warehouse.Models.LicensePlates;
using Warehouse.Resources;
using Xamarin.Forms;
using Acr.UserDialogs;
using Warehouse.Controls.BarcodeScanner;

namespace Warehouse.ViewModels.LicensePlates
{
    public class SelectEmptyLicensePlateViewModel : WarehouseBaseViewModel
    {
        private LicensePlateType _selectedLicensePlate;
        private LicensePlate _selectedPlate;
        private List<LicensePlate> _licensePlates;
        private List<LicensePlateType> _licensePlateTypes;
        private bool _isRefreshing;
        private ICommand _acceptSelectionCommand;
        private ICommand _cancelSelectionCommand;
        private ICommand _refreshCommand;
        private ICommand _barcodeCommand;
        private bool _updateFromServerEnabled = true;
        private string _emptyListText = WarehouseStrings.PleaseSelectLicensePlateType;
        /// <summary>
        /// Shared by every instance and stays null until a full download succeeds, so opening the
        /// page again soon after a successful sync skips another download.
        /// </summary>
        private static DateTime? _lastSync;
        /// <summary>
        /// Set only by DownloadAllPlatesInEmptyBin while it runs; RefreshListFromServer checks it
        /// so that it does not start a second request.
        /// </summary>
        private bool _downloadActive;

        public LicensePlate SelectedLicensePlate
        {
            get => _selectedPlate;
            set
            {
                if (Equals(_selectedPlate, value)) return;
                _selectedPlate = value;
                RaisePropertyChanged(nameof(SelectedLicensePlate));
            }
        }

        public List<LicensePlate> LicensePlates
        {
            get => _licensePlates;
            set
            {
                // Lists compare by reference here, so assigning any new list instance raises the
                // change, even when its contents are the same.
                if (Equals(LicensePlates, value)) return;
                _licensePlates = value;
                RaisePropertyChanged(nameof(LicensePlates));
            }
        }

        public List<LicensePlateType> LicensePlateTypes
        {
            get => _licensePlateTypes;
            set
            {
                if (Equals(LicensePlateTypes, value)) return;
                _licensePlateTypes = value;
                RaisePropertyChanged(nameof(LicensePlateTypes));
            }
        }

        public LicensePlateType SelectedLicensePlateType
        {
            get => _selectedLicensePlate;
            set
            {
                if (Equals(_selectedLicensePlate, value)) return;
                _selectedLicensePlate = value;
                RaisePropertyChanged(nameof(SelectedLicensePlateType));

                // While the spinner is on, the reload is skipped so that a list the caller is
                // about to set, such as a barcode match, is not overwritten by a store query.
                if (!IsRefreshing)
                    UpdateLicensePlatesList();

                // A null type shows the prompt to choose a type; any type shows the text for a
                // type that has no plates.
                EmptyListText = _selectedLicensePlate == null ? WarehouseStrings.PleaseSelectLicensePlateType : WarehouseStrings.EmptyList;
            }
        }
        
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (_isRefreshing == value) return;
                _isRefreshing = value;
                RaisePropertyChanged(nameof(IsRefreshing));
            }
        }

        public ICommand AcceptSelectionCommand
        {
            get => _acceptSelectionCommand;
            set
            {
                if (Equals(_acceptSelectionCommand, value)) return;
                _acceptSelectionCommand = value;
                RaisePropertyChanged(nameof(AcceptSelectionCommand));
            }
        }

        public ICommand CancelSelectionCommand
        {
            get => _cancelSelectionCommand;
            set
            {
                if (Equals(_cancelSelectionCommand, value)) return;
                _cancelSelectionCommand = value;
                RaisePropertyChanged(nameof(CancelSelectionCommand));
            }
        }

        public ICommand RefreshCommand
        {
            get => _refreshCommand;
            set
            {
                if (Equals(_refreshCommand, value)) return;
                _refreshCommand = value;
                RaisePropertyChanged(nameof(RefreshCommand));
            }
        }

        public ICommand BarcodeCommand
        {
            get => _barcodeCommand;
            set
            {
                if (Equals(_barcodeCommand, value)) return;
                _barcodeCommand = value;
                RaisePropertyChanged(nameof(BarcodeCommand));
            }
        }

        public bool UpdateFromServerEnabled
        {
            get => _updateFromServerEnabled;
            set
            {
                if (_updateFromServerEnabled == value) return;
                _updateFromServerEnabled = value;
                RaisePropertyChanged(nameof(UpdateFromServerEnabled));
            }
        }

        public string EmptyListText
        {
            get => _emptyListText;
            set
            {
                if (string.Equals(_emptyListText, value, StringComparison.Ordinal)) return;
                _emptyListText = value;
                RaisePropertyChanged(nameof(EmptyListText));
            }
        }

        public bool DownloadActive
        {
            get => _downloadActive;
            private set
            {
                if (_downloadActive == value) return;
                _downloadActive = value;
                RaisePropertyChanged(nameof(DownloadActive));
            }
        }

        /// <summary>
        /// Wires the commands, may start a background full download, then loads every plate type
        /// from the local store sorted by description. Example: if the last successful sync was 90
        /// seconds ago, TotalMinutes is 1.5, which is not above 2, so no download starts.
        /// </summary>
        public SelectEmptyLicensePlateViewModel() : base()
        {
            AcceptSelectionCommand = new Xamarin.Forms.Command(() => ReturnSelectedLicensePlate());
            CancelSelectionCommand = new Xamarin.Forms.Command(() => GoBack());
            RefreshCommand = new Xamarin.Forms.Command(() => RefreshListFromServer());
            BarcodeCommand = new Xamarin.Forms.Command<Barcode>(barcode => OnBarcodeReceived(barcode));
            
            // Sync license plates in empty bins when the page opens, at most every two minutes
            if(!_lastSync.HasValue || (DateTime.Now - _lastSync.Value).TotalMinutes > 2)
                _ = DownloadAllPlatesInEmptyBin();

            LicensePlateTypes = _realm.All<LicensePlateType>().OrderBy(lpt => lpt.Description).ToList();
        }

        /// <summary>
        /// Rebuilds LicensePlates from the local store with only the plates of the selected type
        /// that are flagged InEmptyBin, ordered by Id. With no type selected it clears the
        /// selection and sets an empty list instead of querying.
        /// </summary>
        public void UpdateLicensePlatesList()
        {
            if (SelectedLicensePlateType == null)
            {
                SelectedLicensePlate = null;
                LicensePlates = new List<LicensePlate>();
                return;
            }

            ShowLoadingListIndicator();
            LicensePlates = _realm.All<LicensePlate>()
                .Where(lp => lp.LicensePlateTypeId == SelectedLicensePlateType.Id && lp.InEmptyBin)
                .OrderBy(lp => lp.Id).ToList();
            HideLoadingListIndicator();
        }

        /// <summary>
        /// Pull-to-refresh for the selected type: downloads that type's empty plates, then queries
        /// the store again. It returns at once while the spinner is on, because
        /// ShowLoadingListIndicator clears UpdateFromServerEnabled. With no type selected it only
        /// stops the spinner.
        /// </summary>
        public async Task RefreshListFromServer()
        {
            if (!UpdateFromServerEnabled)
                return;

            if (SelectedLicensePlateType == null)
            {
                HideLoadingListIndicator();
                return;
            }

            // The spinner is turned on before the DownloadActive check, so a refresh that returns
            // early keeps spinning until DownloadAllPlatesInEmptyBin finishes and hides it.
            ShowLoadingListIndicator();

            // Si necesitamos actualizar las matrículas y el proceso se halla ya en marcha, no hace falta lanzar otra petición.
            if (DownloadActive)
                return;

            try
            {
                await _services.DownloadEmptyLicensePlates(SelectedLicensePlateType.Id);
                UpdateLicensePlatesList();
            }
            catch (Exception ex)
            {
                // After a failure the message is shown and the method still reaches
                // HideLoadingListIndicator, which releases the spinner and the refresh lock.
                AlertHelper.ShowError(ex.Message);
            }

            HideLoadingListIndicator();
        }

        /// <summary>
        /// Passes null instead of a type id to the download, then queries the store again for the
        /// current type. Any exception is swallowed and leaves _lastSync unchanged, so the next
        /// construction tries again.
        /// </summary>
        public async Task DownloadAllPlatesInEmptyBin()
        {
            if (DownloadActive)
                return;

            DownloadActive = true;
            try
            {
                await _services.DownloadEmptyLicensePlates(null);
                UpdateLicensePlatesList();
                _lastSync = DateTime.Now;
            }
            catch
            {
                // ignored
            }

            // DownloadActive is reset whether the download succeeded or failed, and a spinner that
            // RefreshListFromServer left on while waiting for this download is hidden.
            DownloadActive = false;
            if (IsRefreshing)
                HideLoadingListIndicator();
        }

        /// <summary>
        /// SelectedLicensePlate is passed as it is, even when it is null.
        /// </summary>
        public async Task ReturnSelectedLicensePlate()
        {
            await CoreMethods.PopPageModel(SelectedLicensePlate);
        }

        public async Task GoBack()
        {
            await CoreMethods.PopPageModel();
        }

        public async Task OnBarcodeReceived(Barcode barcode)
        {
            // SerialNo is used when it is present; otherwise the raw barcode value becomes the
            // lookup key.
            var barcodeText = string.IsNullOrEmpty(barcode.SerialNo) ? barcode.Value : barcode.SerialNo;

            // Looks up the plate by primary key in the local store only, so a plate that has not
            // been downloaded yet is reported as not found.
            var foundLicensePlate = _realm.Find<LicensePlate>(barcodeText);
            if (foundLicensePlate == null)
            {
                AlertHelper.ShowError("xxx Matrícula no encontrada xxx");
                return;
            }

            // With no type selected the scan is accepted without a question; with a different type
            // selected, answering No leaves the current type and list as they are.
            if (SelectedLicensePlateType != null)
            {
                if (foundLicensePlate.LicensePlateTypeId != SelectedLicensePlateType?.Id)
                    if (!await UserDialogs.Instance.ConfirmAsync(
                        WarehouseStrings.DifferentLicensePlateTypeConfirm,
                        WarehouseStrings.Confirm,
                        WarehouseStrings.Yes,
                        WarehouseStrings.No))
                        return;
            }

            // The spinner goes on before the type changes, so IsRefreshing is true and the type
            // setter skips its store query; the list then holds only the scanned plate, which is
            // selected. If its type is missing from LicensePlateTypes, the type becomes null and
            // the prompt text shows.
            ShowLoadingListIndicator();
            SelectedLicensePlateType = LicensePlateTypes.FirstOrDefault(lpt => lpt.Id == foundLicensePlate.LicensePlateTypeId);
            LicensePlates = new List<LicensePlate> { foundLicensePlate };
            SelectedLicensePlate = foundLicensePlate;
            HideLoadingListIndicator();
        }

        /// <summary>
        /// Also disables server refresh, so every Show needs a matching Hide or
        /// RefreshListFromServer stays blocked.
        /// </summary>
        private void ShowLoadingListIndicator()
        {
            UpdateFromServerEnabled = false;
            IsRefreshing = true;
        }

        private void HideLoadingListIndicator()
        {
            UpdateFromServerEnabled = true;
            IsRefreshing = false;
        }
    }
}
