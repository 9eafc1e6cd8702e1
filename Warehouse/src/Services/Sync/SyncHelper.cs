/*
 * Holds the observable status of one sync job for UI binding, and leaves Sync, RequiresSync and
 * UpdateLocalCount to subclasses. Every setter returns early on an unchanged value, then raises
 * PropertyChanged for its own property. The IsSyncing, LastSuccessfulSync and ErrorMessage setters
 * also raise it for the computed StatusDescription, and ErrorMessage also raises it for HasError,
 * because those getters read these values and store nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Warehouse.Services.Sync
{
    public abstract class SyncHelper : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Null means no page size was set, so PageCount falls back to a default chosen by the
        /// connection setting.
        /// </summary>
        Int32? _pageCount = null;
        Boolean _isSyncing;
        Boolean _isDownloadingRelatedData;
        String _description;
        String _fontAwesomeIcon;
        DateTime? _lastSuccessfulSync;
        Int32 _localCount;
        String _errorMessage;
        #endregion

        #region Contructor
        protected SyncHelper()
        {
        }
        #endregion

        public int PageCount
        {
            // While no page size is set, every get reads the setting again: 10000 for ODataV4,
            // otherwise 1000.
            get => _pageCount ?? (AppSettings.ConnectionSettings.ODataV4 ? 10000 : 1000);
            set
            {
                // This compares with the getter, not the field: with ODataV4 on and nothing set,
                // assigning 10000 returns here, so the value stays unset and keeps following the
                // setting.
                if (PageCount == value) { return; }
                _pageCount = value;
                InvokePropertyChanged();
            }
        }

        #region Abstract Methods
        public abstract Task Sync();
        public abstract Task Sync(Boolean force);
        public abstract Boolean RequiresSync();
        public abstract void UpdateLocalCount();
        #endregion

        #region Properties

        public Boolean IsSyncing
        {
            get => _isSyncing;
            set
            {
                if (_isSyncing == value) { return; }
                _isSyncing = value;
                // StatusDescription is notified too, since its first branch reads IsSyncing.
                InvokePropertyChanged(nameof(StatusDescription));
                InvokePropertyChanged();
            }
        }

        public Boolean IsDownloadingRelatedData
        {
            get => _isDownloadingRelatedData;
            set
            {
                if (_isDownloadingRelatedData == value) { return; }
                _isDownloadingRelatedData = value;
                InvokePropertyChanged();
            }
        }

        public String Description
        {
            get => _description;
            set
            {
                if (String.Equals(_description, value, StringComparison.Ordinal)) { return; }
                _description = value;
                InvokePropertyChanged();
            }
        }

        public String FontAwesomeIcon
        {
            get => _fontAwesomeIcon;
            set
            {
                if (String.Equals(_fontAwesomeIcon, value, StringComparison.Ordinal)) { return; }
                _fontAwesomeIcon = value;
                InvokePropertyChanged();
            }
        }

        public DateTime? LastSuccessfulSync
        {
            get => _lastSuccessfulSync;
            set
            {
                // Nullable.Equals treats two nulls as equal and a null against a value as
                // different.
                if (Nullable.Equals(LastSuccessfulSync, value)) { return; }
                _lastSuccessfulSync = value;
                InvokePropertyChanged(nameof(StatusDescription));
                InvokePropertyChanged();
            }
        }

        int _SecondsToRequireSync = 10;
        public int SecondsToRequireSync
        {
            get => this._SecondsToRequireSync;
            set
            {
                if (this._SecondsToRequireSync == value) { return; }
                this._SecondsToRequireSync = value;
                InvokePropertyChanged();
            }
        }

        public String StatusDescription
        {
            get
            {
                // Checks run in priority order: an active sync hides any error, and an error hides
                // the last sync time.
                if (IsSyncing) { return Resources.WarehouseStrings.Syncing; }
                if (HasError) { return ErrorMessage; }
                // DateTime.MinValue counts the same as never synced, and both show a dash.
                if (!LastSuccessfulSync.HasValue || LastSuccessfulSync.Value == DateTime.MinValue) { return "-"; }
                return String.Format(Resources.WarehouseStrings.LastSynced, LastSuccessfulSync);
            }
        }

        public Int32 LocalCount
        {
            get => _localCount;
            set
            {
                if (_localCount == value) { return; }
                _localCount = value;
                InvokePropertyChanged();
            }
        }

        /// <summary>
        /// An empty message counts as no error, the same as null.
        /// </summary>
        public Boolean HasError => !String.IsNullOrEmpty(ErrorMessage);

        public String ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (String.Equals(_errorMessage, value, StringComparison.Ordinal)) { return; }
                _errorMessage = value;
                // StatusDescription and HasError are both computed from ErrorMessage, so bindings
                // to them are notified here.
                InvokePropertyChanged(nameof(StatusDescription));
                InvokePropertyChanged(nameof(HasError));
                InvokePropertyChanged();
            }
        }
        #endregion

        #region INotifyPropertyChanged
        /// <summary>
        /// The field target applies NonSerialized to the event's backing delegate field, so
        /// serialization skips the subscribed handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void InvokePropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);
        /// <summary>
        /// CallerMemberName supplies the calling property's name when it is omitted, which is why
        /// the setters call this with no argument.
        /// </summary>
        protected void InvokePropertyChanged([CallerMemberName] String propertyName = null) => InvokePropertyChanged(new PropertyChangedEventArgs(propertyName));
        #endregion
    }
}
