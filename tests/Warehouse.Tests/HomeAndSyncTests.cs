using System.Threading;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>Home's tiles, refresh and scan-to-open, the assigned tasks, and the Sync page.</summary>
    public class HomeAndSyncTests
    {
        [Fact]
        public void HomeCountsRefreshesOpensScannedDocumentsAndTasks()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            var home = s.Do("tap MAIN");
            Assert.Contains("Tasks | 1 |", home);
            Assert.Contains("Receipts | 2 |", home);

            // Another device locks a receipt for this user; pulling Home down fetches it.
            s.Server.Store.LockUnlock("ADMIN", 0, 0, 0, "RE0001", "MAIN", 0);
            s.Do("refresh");
            s.Until("Tasks | 2 |");

            var receipt = s.Do("scan RE0002");
            Assert.Contains("== RE0002 ==", receipt);
            Assert.Matches(@"1\. Cordless Drill[^\n]*1300", receipt);
            s.Do("tap Menu");
            s.Do("tap Sort");
            s.Do("tap Item no.");
            s.Do("back");
            s.Do("back");
            // The sort chosen for receipts is kept for the next one opened.
            Assert.Matches(@"1\. Printer Paper[^\n]*1100", s.Do("scan RE0002"));
            s.Do("back");
            // A sales document's record key is number:location; the scan gives the number.
            Assert.Contains("== SO1001 ==", s.Do("scan SO1001"));
            s.Do("back");

            Assert.Contains("SO1001", s.Do("tap Sales Orders"));
            s.Do("back");
            var tasks = s.Do("tap Tasks");
            Assert.Contains("PI0002", tasks);
            Assert.Contains("RE0001", tasks);
            var grouped = s.Do("tap SortCommand");
            Assert.Contains("-- Picks --", grouped);
            Assert.Contains("-- Receipts --", grouped);
            Assert.Contains("== RE0001 ==", s.Do("tap RE0001"));
        }

        [Fact]
        public void SyncPageDownloadsAllAndTheSelectedEntry()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap GoToSyncPanelCommand");
            s.Server.Stop();
            // Download all skips what was downloaded in the last 10 seconds (at sign-in).
            Thread.Sleep(10000);

            var failed = s.Do("tap DownloadCommand");
            Assert.Contains("Locations |  2  | " + WarehouseStrings.OnPremConnectFailure, failed);
            Assert.DoesNotContain("Last synced", failed);

            using var again = NavServer.Server.Start(s.Server.ODataPort, s.Server.SoapPort);
            s.Do("tap Bins");
            var synced = s.Do("tap DownloadSelectedCommand");
            Assert.Matches(@"Bins[^\n]*Last synced", synced);
            Assert.Matches(@"Items[^\n]*Could not connect", synced);
            Assert.Matches(@"Barcodes[^\n]*Last synced", s.Do("tap DownloadCommand"));
        }
    }
}
