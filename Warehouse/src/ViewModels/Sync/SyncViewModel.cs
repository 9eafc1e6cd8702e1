/*
 * Drives the data download screen. The constructor builds the list of sync helpers and asks each
 * for its local count. Questionnaire helpers are added only when questionnaires are enabled, and
 * the license plate type helper only when license plates are enabled. The view can then download
 * everything through SyncManager or just the selected helper.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmHelpers.Commands;
using Warehouse.Helpers;
using Warehouse.Services.Sync;

namespace Warehouse.ViewModels.Sync
{
    public class SyncViewModel : WarehouseBaseViewModel
    {
        public ICommand DownloadCommand => new AsyncCommand(DownloadAll);
        /// <summary>
        /// The can-execute check reads SelectedSyncHelper, and a new command is built on every read
        /// of this property.
        /// </summary>
        public ICommand DownloadSelectedCommand => new AsyncCommand(DownloadSelected, t => SelectedSyncHelper != null);


        List<SyncHelper> _syncHelpers;
        public List<SyncHelper> SyncHelpers
        {
            get => _syncHelpers;
            set
            {
                if (Equals(SyncHelpers, value)) return;
                _syncHelpers = value;
                RaisePropertyChanged(nameof(SyncHelpers));
            }
        }


        SyncHelper _selectedSyncHelper;
        public SyncHelper SelectedSyncHelper
        {
            get => _selectedSyncHelper;
            set
            {
                if (Equals(_selectedSyncHelper, value)) return;
                _selectedSyncHelper = value;
                // Notifying on the command property makes the view fetch a fresh command, whose
                // can-execute check then sees the new selection.
                RaisePropertyChanged("DownloadSelectedCommand");
                RaisePropertyChanged(nameof(SelectedSyncHelper));
            }
        }
        
        
        bool _syncingAll;

        public bool SyncingAll
        {
            get => _syncingAll;
            set
            {
                if (_syncingAll == value) return;
                _syncingAll = value;
                RaisePropertyChanged(nameof(SyncingAll));
            } 
        }

        public ICommand TestCommand => new Command(CreateTestData);
        

        public SyncViewModel()
        {
            SyncHelpers = new List<SyncHelper>
            {
                SyncManager.Locations, SyncManager.Bins, SyncManager.ItemBarcodes, SyncManager.Items, SyncManager.ItemVariants
            };

            if (AppSettings.QuestionnairesEnabled)
            {
                SyncHelpers.Add(SyncManager.QuestionnaireHeaders);
                SyncHelpers.Add(SyncManager.QuestionnaireLines);
            }

            if (AppSettings.LicensePlatesEnabled)
                SyncHelpers.Add(SyncManager.LicensePlateTypes);

            foreach (var helper in SyncHelpers)
                helper.UpdateLocalCount();
        }

        public void CreateTestData()
        {
            var tester = new LoadTester();
            // Creates local load-test data through LoadTester with the counts shown; nothing here
            // downloads from the server.
            tester.CreateBinContents(1000);
            tester.CreateReceipts(1000, 50);
        }

        async Task DownloadAll()
        {
            SyncingAll = false;
            try
            {
                // An exception from the download ends in the empty catch below, leaving the view
                // unchanged.
                await SyncManager.DownloadAll();
            }
            catch
            {
            }
        }

        async Task DownloadSelected()
        {
            if (SelectedSyncHelper == null) return;

            try
            {
                // The true argument is passed straight to the helper's Sync; failures are caught
                // the same way as in DownloadAll.
                await SelectedSyncHelper.Sync(true);
            }
            catch
            {
            }
        }
    }
}
