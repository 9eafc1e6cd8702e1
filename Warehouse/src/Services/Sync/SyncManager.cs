/*
 * Holds one sync helper for each master-data model in static properties and drives them together.
 * The static constructor resolves each helper from App.ServicesHelper and then sets its display
 * text and icon, so every property is assigned before any member runs. DownloadAll starts the
 * helpers' syncs concurrently. For each feature turned off in AppSettings, it deletes the local
 * data instead of syncing it. RemoveAllDocuments and CleanUpTemporaryData clear document and
 * bin-content records, none of which are among the models the helpers sync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Realms;

using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.LicensePlates;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;

namespace Warehouse.Services.Sync
{
    public static class SyncManager
    {
        /// <summary>
        /// Assignable from outside; UpdateDescriptions and DownloadAll dereference these, so none
        /// may be null when they run.
        /// </summary>
        public static SyncHelper Bins { get; set; }
        public static SyncHelper ItemBarcodes { get; set; }
        public static SyncHelper Items { get; set; }
        public static SyncHelper ItemVariants { get; set; }
        public static SyncHelper LicensePlateTypes { get; set; }
        public static SyncHelper Locations { get; set; }
        public static SyncHelper QuestionnaireHeaders { get; set; }
        public static SyncHelper QuestionnaireLines { get; set; }

        static SyncManager()
        {
            Services.Nav.ServicesHelper services = App.ServicesHelper;

            Bins = services.GetSyncHelperFor<Bin>();
            ItemBarcodes = services.GetSyncHelperFor<ItemBarcode>();
            Items = services.GetSyncHelperFor<Item>();
            ItemVariants = services.GetSyncHelperFor<ItemVariant>();
            LicensePlateTypes = services.GetSyncHelperFor<LicensePlateType>();
            Locations = services.GetSyncHelperFor<Location>();
            QuestionnaireHeaders = services.GetSyncHelperFor<QuestionnaireHeader>();
            QuestionnaireLines = services.GetSyncHelperFor<QuestionnaireLine>();

            // Requires all eight helpers assigned above.
            UpdateDescriptions();
        }

        /// <summary>
        /// Reads the localized strings on every call, so calling it again applies the current
        /// resource values to every helper.
        /// </summary>
        public static void UpdateDescriptions()
        {
            Bins.Description = WarehouseStrings.Bins;
            // FontAwesomeIcon holds a single glyph character for an icon font, not an icon name.
            Bins.FontAwesomeIcon = "\uE246";

            ItemBarcodes.Description = WarehouseStrings.Barcodes;
            ItemBarcodes.FontAwesomeIcon = "\uF02A";

            Items.Description = WarehouseStrings.Items;
            Items.FontAwesomeIcon = "\uE3C3";

            ItemVariants.Description = WarehouseStrings.ItemVariants;
            ItemVariants.FontAwesomeIcon = "\uF53F";

            LicensePlateTypes.Description = WarehouseStrings.LicensePlateTypes;
            LicensePlateTypes.FontAwesomeIcon = "\uF466";

            Locations.Description = WarehouseStrings.Locations;
            Locations.FontAwesomeIcon = "\uF494";

            QuestionnaireHeaders.Description = WarehouseStrings.QuestionnaireHeaders;
            QuestionnaireHeaders.FontAwesomeIcon = "🖹";

            QuestionnaireLines.Description = WarehouseStrings.QuestionnaireLines;
            QuestionnaireLines.FontAwesomeIcon = "\uF2FD";
        }

        public static async Task DownloadAll()
        {
            // Used only for the synchronous deletions for disabled features below.
            var realm = Realm.GetInstance(App.RealmConfig);

            // Each Sync starts as the list is built, so these run concurrently; any of them may
            // return at once if its helper does not yet require a sync.
            var tasks = new List<Task>
            {
                ItemBarcodes.Sync(),
                Items.Sync(),
                ItemVariants.Sync(),
                Locations.Sync(),
                Bins.Sync(),
            };

            // With questionnaires disabled, stored questionnaire headers and answers are removed
            // instead of being downloaded.
            if (AppSettings.QuestionnairesEnabled)
            {
                tasks.Add(QuestionnaireHeaders.Sync());
                tasks.Add(QuestionnaireLines.Sync());
            }
            else
            {
                // These deletions run on the calling thread while the syncs started above may
                // still be in progress.
                realm.Write(() =>
                {
                    realm.RemoveAll<QuestionnaireHeader>();
                    realm.RemoveAll<QuestionnaireAnswer>();
                });
            }

            // With license plates disabled, stored plate types and license plates are removed
            // instead of being downloaded.
            if (AppSettings.LicensePlatesEnabled)
            {
                tasks.Add(LicensePlateTypes.Sync());
            }
            else
            {
                realm.Write(() =>
                {
                    realm.RemoveAll<LicensePlateType>();
                    realm.RemoveAll<Models.LicensePlates.LicensePlate>();
                });
            }

            // Waits for every started sync; if any failed, the await rethrows only after all of
            // them have finished.
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Clears every document header and line type, ad hoc movements, inventory lines and
        /// questionnaire answers in one write transaction, so the removal commits as a whole.
        /// </summary>
        public static async Task RemoveAllDocuments()
        {
            await Realm.GetInstance(App.RealmConfig).WriteAsync(tmpReaml =>
            {
                tmpReaml.RemoveAll<InboundTransferHeader>();
                tmpReaml.RemoveAll<InboundTransferLine>();

                tmpReaml.RemoveAll<InventoryLine>();

                tmpReaml.RemoveAll<AdHocMovement>();

                tmpReaml.RemoveAll<MovementHeader>();
                tmpReaml.RemoveAll<MovementLine>();

                tmpReaml.RemoveAll<OutboundTransferHeader>();
                tmpReaml.RemoveAll<OutboundTransferLine>();

                tmpReaml.RemoveAll<PickHeader>();
                tmpReaml.RemoveAll<PickLine>();

                tmpReaml.RemoveAll<PurchaseOrderHeader>();
                tmpReaml.RemoveAll<PurchaseOrderLine>();

                tmpReaml.RemoveAll<PurchaseReturnHeader>();
                tmpReaml.RemoveAll<PurchaseReturnLine>();

                tmpReaml.RemoveAll<PutAwayHeader>();
                tmpReaml.RemoveAll<PutAwayLine>();

                tmpReaml.RemoveAll<ReceiptHeader>();
                tmpReaml.RemoveAll<ReceiptLine>();

                tmpReaml.RemoveAll<SalesOrderHeader>();
                tmpReaml.RemoveAll<SalesOrderLine>();

                tmpReaml.RemoveAll<SalesReturnHeader>();
                tmpReaml.RemoveAll<SalesReturnLine>();

                tmpReaml.RemoveAll<ShipmentHeader>();
                tmpReaml.RemoveAll<ShipmentLine>();

                tmpReaml.RemoveAll<QuestionnaireAnswer>();
            });
        }

        /// <summary>
        /// Removes every BinContent record in a single write.
        /// </summary>
        public static async Task CleanUpTemporaryData()
        {
            await Realm.GetInstance(App.RealmConfig).WriteAsync(tmpRealm =>
            {
                tmpRealm.RemoveAll<BinContent>();
            });
        }
    }
}
