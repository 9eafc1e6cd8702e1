/*
 * Checks the app's start-up behaviour through a Session: the first screen, that unsent scans and
 * the chosen company survive a quit and restart, and that a store file marked schema 191 has its
 * pick lines reset when opened. It also covers how keyboard scans and the Back key reach the page.
 * The schema test points WAREHOUSE_DEVICE_DATA at its own folder and puts the previous value back
 * in finally, since the variable is process-wide.
 */
using System;
using System.IO;
using Realms;
using Warehouse.Models;
using Warehouse.Models.DocumentLines;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>The program's start: MainActivity on the phone, its scanners and the Back key.</summary>
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginPage()
        {
            using var session = new Session();
            var screen = session.Start();
            Assert.Contains("== Sign in ==", screen);
            Assert.Contains("[Server Connection]", screen);
        }

        [Fact]
        public void UnsentScansAndTheCompanyAreKeptOverARestart()
        {
            using var s = DocumentTests.Open("Receipts", "RE0001");
            s.Do("scan RECEIVE");
            s.Do("scan 2000000000015");
            s.Do("scan 2000000000015");
            s.Do("quit");

            Assert.Contains("Company\n[Demo Warehouse Ltd]", s.Start());
            s.Do("tap Sign in");
            s.Until("Receipts");
            s.Do("tap Receipts");
            // The two scans made before quitting show as 2 of 5 on the line. The regex allows any
            // run of spaces before the bar.
            Assert.Matches(@"2 / 5 +\| 1000", s.Do("scan RE0001"));
        }

        [Fact]
        public void AStoreWrittenWithSchema191HasItsLinesResetWhenOpened()
        {
            var data = Environment.GetEnvironmentVariable("WAREHOUSE_DEVICE_DATA");
            // The folder is created inside the current data folder, so the temporary test
            // directory still owns it.
            var old = Directory.CreateDirectory(Path.Combine(data, "schema-191")).FullName;
            // The store is written as JSON text holding one pick line with QtyOutstanding 4,
            // MaxQuantity 9 and IntDocType 0.
            File.WriteAllText(Path.Combine(old, "default.realm"),
                "{\"SchemaVersion\": 191, \"Objects\": {\"PickLine\": [{\"Id\": \"P1\", \"QtyOutstanding\": 4.0, \"MaxQuantity\": 9.0, \"IntDocType\": 0}]}}");
            Environment.SetEnvironmentVariable("WAREHOUSE_DEVICE_DATA", old);
            try
            {
                var line = Realm.GetInstance(App.RealmConfig).Find<PickLine>("P1");
                // Opening the store sets MaxQuantity to the outstanding 4 instead of the stored 9.
                Assert.Equal(4, line.MaxQuantity);
                Assert.Equal(WarehouseDocType.Pick, line.DocType);
            }
            finally
            {
                Environment.SetEnvironmentVariable("WAREHOUSE_DEVICE_DATA", data);
            }
        }

        [Fact]
        public void KeyboardScansReachThePageOnlyWhileTheAppRuns()
        {
            using var session = new Session();
            session.SignIn();
            Assert.Contains("No document was found for this barcode.", session.Do("scan 12345"));
            session.Do("tap EAST");
            session.Do("tap MAIN");
            session.Do("pause");
            // While paused, the scan of RE0001 does not open the document. After resume, the same
            // scan does.
            Assert.DoesNotContain("== RE0001 ==", session.Do("scan RE0001"));
            session.Do("resume");
            Assert.Contains("== RE0001 ==", session.Do("scan RE0001"));
        }

        [Fact]
        public void KeyboardScansKeepTheGs1GroupSeparator()
        {
            using var session = new Session();
            session.SignIn();
            session.Do("tap EAST");
            session.Do("tap MAIN");
            session.Do("tap Ad Hoc Movements");
            session.Do("scan A-02");
            // In GS1 terms 01 carries the item number, 10 the lot and 37 the count. The group
            // separator ends the variable-length lot LOT-B, so 3703 reads as a count of 3, which
            // the row shows.
            Assert.Contains("|  3  | 1200 | LOT-B |", session.Do("scan 0102000000000053" + "10LOT-B" + "\u001d" + "3703"));
        }

        [Fact]
        public void BackClosesAnOpenPopupBeforeThePage()
        {
            using var session = new Session();
            session.SignIn();
            Assert.Contains("popup: BarcodePopup", session.Do("tap BarcodeToolbarItem"));
            var screen = session.Do("back");
            Assert.DoesNotContain("popup:", screen);
            Assert.Contains("== Home ==", screen);
            // With no popup left, the second Back leaves Home for the sign-in page.
            Assert.Contains("== Sign in ==", session.Do("back"));
        }
    }
}
