using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// The rules a document's work rests on, through the app: how a scan finds its line, the quantity limits, tracking,
    /// and the lock of another user.
    /// </summary>
    public class DocumentRuleTests
    {
        [Fact]
        public void ScansFindTheLineByItemAndThenByLotOrSerial()
        {
            using var s = DocumentTests.Open("Purchase Orders", "PO1001");
            s.Do("scan A-02");
            Assert.Contains(WarehouseStrings.UnknownBarcode, s.Do("scan XYZ"));
            Assert.Contains(WarehouseStrings.ProductNotFound, s.Do("scan 2000000000015"));

            // The drill's line has no serial number yet: the item alone takes no quantity, its serial is asked for.
            Assert.Contains(WarehouseStrings.WaitingForSerialNo, s.Do("scan 2000000000060"));
            Assert.Contains(WarehouseStrings.ItemRequiresSerialNo, s.Do("type Quantity 1"));
            Assert.Matches(@"1 / 2 +\| 1300 \| SN-501", s.Do("scan SN-501"));
            var screen = s.Do("scan ]C10102000000000060" + "21SN-502");
            Assert.Matches(@"2 / 2 +\| 1300", screen);
            Assert.Contains("Serial No. SN-502", screen);

            // An inbound transfer can't take other serial numbers than its own.
            s.Do("back");
            s.Do("back");
            s.Do("tap Inbound Transfers");
            s.Do("scan TR2002");
            s.Do("tap Lock");
            s.Do("yes");
            s.Do("scan A-02");
            Assert.Contains(WarehouseStrings.TrackingNumberNotFound, s.Do("scan ]C10102000000000060" + "21SN-999"));
            Assert.Matches(@"1 / 1 +\| 1300 \| SN-201", s.Do("scan ]C10102000000000060" + "21SN-201"));
        }

        // A serial number assigned to the line counts only once it is scanned, and one the document does not hold is refused.
        [Fact]
        public void AssignedSerialCountsOnlyWhenScanned()
        {
            using var s = DocumentTests.Open("Purchase Returns", "PR1002");
            s.Do("scan A-02");
            Assert.Matches(@"0 / 1 +\| 1300 \| SN-002", s.Do("scan 2000000000060"));
            var screen = s.Do("scan SN-003");
            Assert.Contains(WarehouseStrings.TrackingNumberNotFound, screen);
            Assert.Matches(@"0 / 1 +\| 1300 \| SN-002", screen);
            Assert.Matches(@"1 / 1 +\| 1300 \| SN-002", s.Do("scan SN-002"));
        }

        [Fact]
        public void QuantitiesStopAtTheOutstandingTheStockAndWhatWasTaken()
        {
            using var s = DocumentTests.Open("Purchase Orders", "PO1001");
            // The quantity panel says why nothing can be entered yet, then the most still outstanding.
            Assert.Contains(WarehouseStrings.NoBinSelected, s.Screen);
            s.Do("scan A-01");
            s.Do("scan 2000000000039");
            var screen = s.Do("type Quantity 11");      // over-receipt up to 12 is allowed, with a warning
            Assert.Contains(WarehouseStrings.ExcessQuantityEntered, screen);
            Assert.Matches(@"11 / 10 +\| 1100", screen);
            Assert.Contains("<Quantity: \"11\"> / 10", screen);
            screen = s.Do("type Quantity 13");
            Assert.Contains(WarehouseStrings.NoMore, screen);
            Assert.Matches(@"11 / 10 +\| 1100", screen);
            s.Do("scan A-02");
            s.Do("scan ]C10102000000000060" + "21SN-501");
            Assert.Contains(WarehouseStrings.SerialMaxQtyIsOne, s.Do("tap +"));

            s.Do("back");
            s.Do("back");
            s.Do("tap Outbound Transfers");
            s.Do("scan TR1001");
            s.Do("tap Lock");
            s.Do("yes");
            s.Do("scan B-01");
            Assert.Contains(string.Format(WarehouseStrings.NoStockAvailable, "1100", "B-01"), s.Do("scan 2000000000039"));

            s.Do("back");
            s.Do("back");
            s.Do("tap Put-Aways");
            s.Do("scan PA0001");
            s.Do("tap Lock");
            s.Do("yes");
            s.Do("tap Take");
            s.Do("scan A-01");
            Assert.Contains(WarehouseStrings.CantPlaceMoreThanTaken, s.Do("scan 2000000000039"));
        }

        [Fact]
        public void AnotherUsersLockIsRefused()
        {
            using var s = new Session();
            s.SignIn("clerk", "clerk");
            s.Until("Receipts");
            s.Do("tap Receipts");
            Assert.Contains("Receipt RE0002 is locked by user DEMO.", s.Do("tap 2 Unlock"));
            var screen = s.Do("scan RE0002");
            Assert.DoesNotContain("[Send]", screen);
            Assert.Contains(WarehouseStrings.CantEditDocument, s.Do("scan RECEIVE"));

            // The admin locks RE0001 after the clerk's list was downloaded.
            s.Do("back");
            s.Do("scan RE0001");
            s.Server.Store.LockUnlock("ADMIN", 0, 0, 0, "RE0001", "MAIN", 0);
            s.Do("tap Lock");
            screen = s.Do("yes");
            Assert.Contains("Receipt RE0001 is locked by user ADMIN.", screen);
            Assert.DoesNotContain("[Send]", screen);
        }
    }
}
