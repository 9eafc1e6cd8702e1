/*
 * Drives the app through a Session with scripted taps, scans and typed values to check ad-hoc
 * movements. Stock is taken from bins, placed into another bin, then sent and registered, and the
 * result is read back from the bin screen and from the server's store. The first test walks a full
 * move that includes a whole plate; the second checks the refusals along the way.
 */
using System.Linq;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>Ad-hoc movement: take from bins (item, lot, serial, a whole plate), place into another, send and register.</summary>
    public class AdHocMovementTests
    {
        [Fact]
        public void TakenStockPlacedAndRegisteredMovesOnTheServer()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap Ad Hoc Movements");
            s.Do("scan A-01");
            // The same code scanned twice in A-01 takes two units; the place step below expects 2
            // of them.
            s.Do("scan 2000000000015");
            s.Do("scan 2000000000015");
            s.Do("scan A-02");
            s.Do("scan 2000000000053");
            s.Do("scan LOT-A");
            s.Do("scan 2000000000060");
            s.Do("scan SN-003");
            Assert.DoesNotContain("Euro Pallet", s.Do("scan B-01"));    // a plate moves whole, not as a take line
            s.Do("scan LP0001");
            // Choosing to move the licence plate takes LP0001 whole, together with what it holds,
            // as the bin contents below show.
            s.Do("tap " + WarehouseStrings.MoveTheLicensePlate);

            // Tapping Take switches from taking to placing, and Place switches back, as the second
            // test shows. While placing, a line shows placed over taken, 0 / 2 until it is
            // scanned.
            s.Do("tap Take");
            Assert.Contains("0 / 2", s.Do("scan B-02"));
            s.Do("scan 2000000000015");
            Assert.Contains("2 / 2", s.Do("scan 2000000000015"));
            foreach (var line in new[] { "Wall Paint", "Cordless Drill", "Euro Pallet" })
            {
                s.Do("tap " + line);
                s.Do("type Quantity 1");
            }
            // Send offers a choice; only Send and Register empties the list.
            s.Do("tap Send");
            Assert.Contains(WarehouseStrings.EmptyListScanItemToStart, s.Do("tap " + WarehouseStrings.SendAndRegister));

            var contents = s.Do("tap B-02");
            Assert.Contains("Office Chair |  2  | 1000 | BLACK", contents);
            Assert.Contains("Wall Paint White |  1  | 1200 | LOT-A", contents);
            Assert.Contains("Cordless Drill |  1  | 1300 | SN-003", contents);
            Assert.Matches(@"Euro Pallet \| PALLET \| LP0001\n\d+\. Printer Paper A4 \|  100 ", contents);
            // Typing 99 in the second test is capped at 20, so A-01 held 20 of this variant; after
            // moving 2, the server shows 20 − 2 = 18.
            var a01 = s.Server.Store.Query("WHSBinContents", "ADMIN").Single(c => (string)c["BinCode"] == "A-01" && (string)c["VariantCode"] == "BLACK");
            Assert.Equal(18m, (decimal)a01["Quantity"]);
        }

        [Fact]
        public void TakeAndPlaceRulesRefuseWhatCannotBeMoved()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap Ad Hoc Movements");
            Assert.Contains(WarehouseStrings.NoBinSelected, s.Do("scan 2000000000015"));
            s.Do("tap Take");
            s.Do("scan B-02");
            Assert.Contains(string.Format(WarehouseStrings.AdhocCantPlaceWithoutTake, "1000"), s.Do("scan 2000000000015"));

            // No more than the bin holds can be taken.
            s.Do("tap Place");
            s.Do("scan A-01");
            s.Do("scan 2000000000015");
            // Typing 99 is refused and the field falls back to 20, the most A-01 holds.
            var taken = s.Do("type Quantity 99");
            Assert.Contains(WarehouseStrings.NoMore, taken);
            Assert.Contains("<Quantity: \"20\">", taken);

            // A line partly placed can't be sent, nor taken below what was placed.
            s.Do("tap Take");
            s.Do("scan B-02");
            s.Do("scan 2000000000015");
            s.Do("tap Send");
            // The first Send opens the choice. Choosing Send there is refused because 20 were
            // taken and 1 placed, and nothing reaches the reclass buffer.
            Assert.Contains(WarehouseStrings.TakenAndPlacedQuantitiesMustBeEqual, s.Do("tap Send"));
            Assert.Empty(s.Server.Store.Query("WHSReclassBuffer", "ADMIN"));
            s.Do("tap Place");
            s.Do("scan A-01");
            // Back in A-01, the take line is starred, shows the 1 placed and points to B-02;
            // typing 0 there would take less than was placed.
            Assert.Matches(@"\*\d+\. Office Chair Black \|  1  [^\n]*⮕ \| B-02", s.Do("tap Office Chair Black"));
            Assert.Contains(WarehouseStrings.QuantityHasAlreadyBeenPlaced, s.Do("type Quantity 0"));
        }
    }
}
