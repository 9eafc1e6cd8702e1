/*
 * Checks inventory counting through Session as the admin. The first test counts at MAIN by scan,
 * by typed quantity and on plate LP0001 in B-01, sends, then reads the server's tables to see what
 * arrived. The second test checks the refusals: an item not assigned at the starting location,
 * deleting an assigned line, a line in another bin, and how a scan counts in the line's unit.
 */
using System.Linq;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>Inventory count: the location's lines, counting by scan and by typing, plate contents, send.</summary>
    public class InventoryTests
    {
        [Fact]
        public void CountsByScanTypingAndOnAPlateReachTheServer()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            var lines = s.Do("tap Inventory");
            // MAIN's line has 50 to count; the line with 30 belongs to the other location, so it
            // does not appear here.
            Assert.Contains("Printer Paper A4 |  0 / 50  | 1100", lines);
            Assert.DoesNotContain("/ 30", lines);

            s.Do("scan A-01");
            s.Do("scan 2000000000039");
            // Two scans count 2; typing 48 then sets the count, which is the value the server
            // holds after sending.
            Assert.Contains("Printer Paper A4 |  2 / 50", s.Do("scan 2000000000039"));
            s.Do("type Quantity 48");
            s.Do("scan B-01");
            // A plate scanned at B-01 is listed with its own count and type.
            Assert.Contains("LP0001 |  1  | Euro Pallet", s.Do("scan LP0001"));
            s.Do("scan 2000000000039");
            Assert.Contains("Printer Paper A4 500 sheets |  99 ", s.Do("type Quantity 99"));
            Assert.Matches(@"Euro Pallet \| PALLET \| LP0001\n\d+\. Printer Paper A4 \|  100 ", s.Do("tap B-01"));
            s.Do("back");
            s.Do("tap Send");
            // The first tap on Send opens the send page and the second one sends.
            s.Do("tap Send");

            // The typed 48 reaches the server as the verified quantity of ADMIN's assigned line.
            var assigned = s.Server.Store.Query("WHSAssignedWhsInventory", "ADMIN").Single(l => (string)l["UserId"] == "ADMIN");
            Assert.Equal(48m, (decimal)assigned["QuantityVerified"]);
            var counted = s.Server.Store.Query("WHSInventoryLines", "ADMIN");
            // The plate is stored as a container line, with its id in SerialNo and its bin, next
            // to a separate line for its contents.
            Assert.Contains(counted, l => (bool)l["IsContainer"] && (string)l["SerialNo"] == "LP0001" && (string)l["BinCode"] == "B-01");
            Assert.Contains(counted, l => (string)l["LicensePlateId"] == "LP0001" && (string)l["ItemNo"] == "1100" && (decimal)l["QuantityVerified"] == 99m);
        }

        [Fact]
        public void CountRulesKeepToTheAssignedLinesAndTheirBins()
        {
            using var s = new Session();
            s.SignIn();
            // EAST counts only the lines assigned.
            Assert.Contains("Printer Paper A4 |  0 / 30", s.Do("tap Inventory"));
            // Item 1000 has no assigned line at EAST, so its scan is refused and no line is added
            // for it.
            Assert.Contains(WarehouseStrings.Permissions, s.Do("scan 2000000000015"));
            Assert.DoesNotContain("Office Chair", s.Screen);
            Assert.Contains("Printer Paper A4 |  1 / 30", s.Do("scan 2000000000039"));
            // An assigned line can't be deleted, and its count of 1 stays.
            Assert.Contains(WarehouseStrings.AssignedLineDeletionNotAllowed, s.Do("tap 1 Delete"));
            Assert.Contains("Printer Paper A4 |  1 / 30", s.Screen);

            // Back closes the side menu before it leaves the page.
            s.Do("tap Menu");
            Assert.DoesNotContain("-- menu --", s.Do("back"));
            Assert.Contains("== Inventory ==", s.Screen);
            s.Do("back");
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap Inventory");
            s.Do("scan A-01");
            s.Do("scan 2000000000039");
            s.Do("scan B-02");
            // The line is held by A-01, so counting it in B-02 is refused.
            Assert.Contains(WarehouseStrings.LineAssignedToADifferentBin, s.Do("type Quantity 5"));

            // A scan counts in the line's unit: a box, then one piece of five.
            Assert.Contains("Printer Paper A4 500 sheets |  1  | 1100 | BOX", s.Do("scan 2000000000046"));
            // A piece counts as 1/5 of the box, so 1 + 0.2 = 1.2.
            Assert.Contains("Printer Paper A4 500 sheets |  1.2  | 1100 | BOX", s.Do("scan 2000000000039"));
        }
    }
}
