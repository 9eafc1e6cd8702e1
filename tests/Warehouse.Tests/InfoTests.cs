/*
 * These tests check the Info tile on Home. A scan there opens a bin or an item, or reports an
 * unknown code. Item info lists barcodes and documents, and item search works by number or
 * description, also against an OData V3 service. A bin's contents opened from a pick are kept, so
 * another device's change shows only after a pull-down refresh.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>Global info scan, item info, item search and bin contents (stock info).</summary>
    public class InfoTests
    {
        [Fact]
        public void InfoScanOpensBinsAndItemsAndSearchFindsItems()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap Info");
            var unknown = s.Do("scan NOSUCH");
            Assert.Contains(WarehouseStrings.UnknownBarcode, unknown);
            Assert.Contains("NOSUCH", unknown);
            // The regex allows any text without "=" between the bin's title and its plate row,
            // then expects a numbered line for the paper with 100.
            Assert.Matches(@"== Bulk, row 1 ==[^=]*Euro Pallet \| PALLET \| LP0001\n\d+\. Printer Paper A4 \|  100 ", s.Do("scan B-01"));
            s.Do("back");

            // An item scan shows its stock rows: location, bin, quantity and unit.
            Assert.Contains("MAIN | B-01 |  5  | PCS", s.Do("scan 2000000000015"));
            var barcodes = s.Do("tap Barcodes");
            Assert.Contains("CHAIR-BLACK", barcodes);
            Assert.Contains("2000000000022", barcodes);
            Assert.Contains("RE0001 |  5", s.Do("tap ItemInfoDocumentsSubpage"));
            Assert.Contains("== RE0001 ==", s.Do("tap RE0001"));
            s.Do("back");
            s.Do("back");
            s.Do("scan 2000000000053");
            Assert.Contains("SR1002 |  2", s.Do("tap ItemInfoDocumentsSubpage"));    // its lot is assigned
            s.Do("back");

            s.Do("tap " + WarehouseStrings.ItemSearch);
            // The search matches the start of the number, so 100 finds both 1000 and 1100.
            var byNo = s.Do("type SearchNo 100");
            Assert.Contains("1000 | Office Chair", byNo);
            Assert.Contains("1100 | Printer Paper", byNo);
            s.Do("type SearchNo 9");    // too short to search by
            var byDescription = s.Do("type SearchDescription paint");
            Assert.Contains("1200 | Wall Paint White", byDescription);
            Assert.DoesNotContain("1000 |", byDescription);
            // Tapping the first result opens that item's stock, here a lot held in A-02.
            Assert.Contains("MAIN | A-02 |  12  | LOT-A | CAN", s.Do("tap 1"));
            Assert.Contains(WarehouseStrings.UnknownItem, s.Do("scan NOSUCH"));
        }

        [Fact]
        public void ItemSearchOnAnODataV3ServiceFindsItems()
        {
            using var s = new Session();
            // The preference file is written before SignIn starts the app, so it is read at that
            // start.
            File.WriteAllText(Path.Combine(s.DataDir, "preferences.json"), "{\"ODataV4\": false}");
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap Info");
            s.Do("tap " + WarehouseStrings.ItemSearch);
            Assert.Contains("1200 | Wall Paint White", s.Do("type SearchDescription paint"));
        }

        [Fact]
        public void BinContentsFromADocumentKeepAMinuteUnlessPulledDown()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap Picks");
            s.Do("tap PI0001");
            s.Do("scan A-01");
            s.Do("yes");
            Assert.Contains("Printer Paper A4 |  50 ", s.Do("tap A-01"));

            // Another device moves 5 out of the bin.
            var move = new JsonObject { ["LocationCode"] = "MAIN", ["ItemNo"] = "1100", ["FromBinCode"] = "A-01", ["ToBinCode"] = "B-02", ["Quantity"] = 5, ["UnitOfMeasureCode"] = "PCS" };
            // The buffer row is created and posted as CLERK, so the change comes from another
            // user.
            s.Server.Store.Create("WHSReclassBuffer", "CLERK", new List<JsonObject> { move });
            s.Server.Store.PostReclass("CLERK", "MAIN");

            Assert.Contains("== Bulk, row 2 ==", s.Do("scan B-02"));
            // A-01 still shows 50 because its contents were loaded less than a minute ago.
            Assert.Contains("Printer Paper A4 |  50 ", s.Do("scan A-01"));
            s.Do("refresh");
            // Until polls because the refreshed download runs in the background.
            Assert.Contains("Printer Paper A4 |  45 ", s.Until("|  45 "));
            var unknown = s.Do("scan NOBIN");
            Assert.Contains(WarehouseStrings.UnknownBinCode, unknown);
            // After an unknown bin code, the page still shows the bin scanned before it, A-01.
            Assert.Contains("== Aisle A, shelf 1 ==", unknown);
        }
    }
}
