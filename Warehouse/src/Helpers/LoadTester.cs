/*
 * Fills the local Realm with random records for load testing. CreateBinContents adds the requested
 * number of random BinContent rows to every stored bin, tagged with the active location code.
 * CreateReceipts writes random receipt headers, then adds random lines to every receipt header in
 * Realm. Each record is added in its own write transaction.
 */
using FreshMvvm;
using Realms;
using System.Linq;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;

namespace Warehouse.Helpers
{
    public class LoadTester : FreshBasePageModel
    {
        public void CreateBinContents(int iterationBinContentNumber)
        {
            var realm = Realm.GetInstance(App.RealmConfig);
            // ToList snapshots the bins before any writes, so rows added in the loop never change
            // the set being iterated.
            var bins = realm.All<Bin>().ToList();
            foreach (var bin in bins)
            {
                for (int i = 0; i < iterationBinContentNumber; i++)
                {
                    // One transaction per record: 10 bins with a count of 5 make 50 separate
                    // writes.
                    realm.Write(() =>
                    {
                        var binContent = BinContent.CreateRandom(AppSettings.ActiveLocationCode, bin.Code);
                        // With update false, adding an object whose primary key already exists
                        // throws instead of overwriting it.
                        realm.Add<BinContent>(binContent, update: false);
                    });
                }
            }
        }

        public void CreateReceipts(int iterationReceiptHeaderNumber, int iterationReceiptLineNumber)
        {
            var realm = Realm.GetInstance(App.RealmConfig);

            for (int i = 0; i < iterationReceiptHeaderNumber; i++)
            {
                realm.Write(() =>
                {
                    var receipt = ReceiptHeader.CreateRandom();
                    realm.Add<ReceiptHeader>(receipt, update: false);
                });
            }

            // Headers are read after the loop above, so receipts that existed before the call get
            // lines too: 2 existing plus 3 new headers at 4 lines each gives 20 lines.
            var headers = realm.All<ReceiptHeader>().ToList();
            foreach (var header in headers)
            {
                for (int i = 0; i < iterationReceiptLineNumber; i++)
                {
                    realm.Write(() =>
                    {
                        var line = ReceiptLine.CreateRandom(header);
                        realm.Add<ReceiptLine>(line, update: false);
                    });
                }
            }
        }
    }
}
