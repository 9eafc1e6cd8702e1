/*
 * Drives the app end to end through Session, one test per document type. Each test signs in as the
 * clerk, opens and locks a document with Open, scans bins, plates and items, then uses Register to
 * send, register and rescan the number so the next download can be checked. Screens are the text
 * the device prints, matched on lines of the form "counted / outstanding | item | ...".
 * OpenAndLock is shared with the pending-quantity test, which changes a setting before opening its
 * list, and Open is also called from DocumentRuleTests.
 */
using System.Linq;
using NavServer;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// Each document type from the start, as the clerk at MAIN: the list, lock, scans of bins, plates and items,
    /// quantities, then send and register; the next download shows what is left.
    /// </summary>
    public class DocumentTests
    {
        [Fact]
        public void ListSearchesFiltersLocksAndOpensByScan()
        {
            using var s = new Session();
            s.SignIn("clerk", "clerk");
            s.Until("Receipts");
            s.Do("tap Receipts");
            // Search narrows the list as it is typed: "0002" leaves RE0001 out, and text with no
            // match gives the empty-list message.
            Assert.DoesNotContain("RE0001", s.Do("type SearchText 0002"));
            Assert.Contains(WarehouseStrings.EmptyList, s.Do("type SearchText XYZ"));
            s.Do("type SearchText ");
            // "tap 1 Lock" locks the first row from the list itself; the row then names CLERK and
            // offers a swipe to unlock.
            Assert.Contains("CLERK [swipe Unlock]", s.Do("tap 1 Lock"));
            Assert.DoesNotContain("RE0002", s.Do("tap All"));
            s.Do("tap 1 Unlock");
            // After the unlock, the refreshed list shows the message for no assigned documents,
            // and tapping "Assigned to me" changes the filter so that RE0002 is listed.
            Assert.Contains(WarehouseStrings.EmptyListNoAssignedDocuments, s.Do("refresh"));
            Assert.Contains("RE0002", s.Do("tap Assigned to me"));
            // A scanned number that the list does not hold gives HeaderNotFound, with that number
            // filled in.
            Assert.Contains(string.Format(WarehouseStrings.HeaderNotFound, "RE0009"), s.Do("scan RE0009"));

            // Unlocking on the details page drops what was not sent.
            s.Do("scan RE0001");
            s.Do("tap Lock");
            s.Do("yes");
            s.Do("scan RECEIVE");
            // One scan of the item on RECEIVE counts 1 of the 20 outstanding for item 1100.
            Assert.Matches(@"1 / 20 +\| 1100", s.Do("scan 2000000000039"));
            s.Do("tap Menu");
            // Unlocking with an unsent count asks first, showing the discard message.
            Assert.Contains(WarehouseStrings.DiscardChangesMessage, s.Do("tap Unlock"));
            var screen = s.Do("yes");
            // After yes, the line reads 0 / 20 again and the page offers Lock, so it is back to
            // unlocked.
            Assert.Matches(@"0 / 20 +\| 1100", screen);
            Assert.Contains("[Lock]", screen);
        }

        [Fact]
        public void Receipt()
        {
            using var s = Open("Receipts", "RE0001");
            // A-01 takes no receipts; RECEIVE is the bin that the rest of the test receives into.
            Assert.Contains(WarehouseStrings.NoReceiptsAllowed, s.Do("scan A-01"));
            s.Do("scan RECEIVE");
            s.Do("scan 2000000000039");
            // 7 of item 1100 are typed; after registering, 13 remain (20 − 7 = 13), as the next
            // assertion checks.
            s.Do("type Quantity 7");
            s.Do("scan ]C101020000000000531728013110LOT-C");    // GS1: GTIN, expiry 31/01/2028, lot
            var next = Register(s, "RE0001");
            Assert.Matches(@"0 / 13 +\| 1100", next);
            Assert.Matches(@"0 / 5 +\| 1200 \| LOT-C", next);
        }

        [Fact]
        public void PutAway()
        {
            using var s = Open("Put-Aways", "PA0001");
            s.Do("scan RECEIVE");
            s.Do("scan 2000000000039");
            // 12 are taken from RECEIVE, then placed as 7 in A-01 and 5 in B-01 (7 + 5 = 12), so
            // everything taken is placed.
            s.Do("type Quantity 12");
            s.Do("tap Take");
            // SHIP is refused as a put-away place.
            Assert.Contains(WarehouseStrings.NoPutAwayAllowed, s.Do("scan SHIP"));
            s.Do("scan A-01");
            s.Do("scan 2000000000039");
            s.Do("type Quantity 7");
            s.Do("scan B-01");
            s.Do("scan 2000000000039");
            s.Do("type Quantity 5");
            // The next download keeps the RECEIVE line, with 8 of item 1100 still to put away.
            Assert.Matches(@"0 / 8 +\| 1100 \| RECEIVE", Register(s, "PA0001"));
        }

        [Fact]
        public void Pick()
        {
            using var s = Open("Picks", "PI0001");
            Assert.Contains(WarehouseStrings.NoPicksAllowed, s.Do("scan SHIP"));
            s.Do("scan A-01");
            // Two scans at A-01 take 2 of item 1000; Take switches to placing, and two scans at
            // SHIP place them.
            s.Do("scan 2000000000015");
            s.Do("scan 2000000000015");
            s.Do("tap Take");
            s.Do("scan SHIP");
            s.Do("scan 2000000000015");
            s.Do("scan 2000000000015");
            var next = Register(s, "PI0001");
            // After posting, the A-01 line of item 1000 BLACK keeps 1, and the LOT-A line, which
            // was not scanned, keeps its 2.
            Assert.Matches(@"0 / 1 +\| 1000 \| BLACK \| A-01", next);
            Assert.Matches(@"0 / 2 +\| 1200 \| LOT-A", next);
        }

        [Fact]
        public void Shipment()
        {
            using var s = Open("Shipments", "SH0001");
            // Shipments are scanned at SHIP; A-01 is refused.
            Assert.Contains(WarehouseStrings.NoShipmentsAllowed, s.Do("scan A-01"));
            s.Do("scan SHIP");
            s.Do("scan 2000000000015");
            s.Do("type Quantity 3");
            Assert.Matches(@"0 / 1 +\| 1000", Register(s, "SH0001"));
        }

        [Fact]
        public void Movement()
        {
            using var s = Open("Movements", "MV0002");
            s.Do("scan A-01");
            // The item number 1100 works as a scan of the item.
            s.Do("scan 1100");
            s.Do("type Quantity 6");
            // 6 are taken from A-01 and then placed as 4 in A-02 and 2 in B-02.
            s.Do("tap Take");
            s.Do("scan A-02");
            s.Do("scan 1100");
            s.Do("type Quantity 4");
            s.Do("scan B-02");
            s.Do("scan 1100");
            s.Do("type Quantity 2");
            // Sent without registering; then the sent B-02 subline is deleted and all six go to A-02.
            s.Do("tap Send");
            // The first tap on Send opens the send choices and the second sends without
            // registering; the screen then lists B-02's 2 as subline 2.
            Assert.Matches(@"2\. B-02 +\| +2 ", s.Do("tap Send"));
            // Deleting the sent subline 2 takes B-02's 2 back, so A-02 can take all 6 that were
            // taken.
            s.Do("tap 2 Delete");
            s.Do("scan A-02");
            s.Do("scan 1100");
            s.Do("type Quantity 6");
            // After posting, the A-01 line keeps 4 still to move.
            Assert.Matches(@"0 / 4 +\| 1100 \| A-01", Register(s, "MV0002"));
        }

        [Fact]
        public void PurchaseOrder()
        {
            using var s = Open("Purchase Orders", "PO1001");
            s.Do("scan A-01");
            Assert.Matches(@"5 / 10 +\| 1100", s.Do("scan 2000000000046"));    // a box of 5
            s.Do("scan A-02");
            s.Do("scan ]C10102000000000060" + "21SN-501");                        // GS1: GTIN, serial
            var next = Register(s, "PO1001");
            // The box of 5 leaves item 1100 with 10 − 5 = 5, and the one serial leaves the drill
            // 1300 with 2 − 1 = 1.
            Assert.Matches(@"0 / 5 +\| 1100", next);
            Assert.Matches(@"0 / 1 +\| 1300", next);
        }

        [Fact]
        public void PurchaseReturn()
        {
            using var s = Open("Purchase Returns", "PR1001");
            s.Do("scan A-01");
            s.Do("scan 1100");
            s.Do("tap +");
            // One scan plus two taps on + give 3 of 5; after registering, 5 − 3 = 2 remain.
            Assert.Matches(@"3 / 5 +\| 1100", s.Do("tap +"));
            Assert.Matches(@"0 / 2 +\| 1100", Register(s, "PR1001"));
        }

        [Fact]
        public void SalesOrder()
        {
            using var s = Open("Sales Orders", "SO1001");
            s.Do("scan A-01");
            s.Do("scan 2000000000022");
            s.Do("scan A-02");
            s.Do("scan ]C10102000000000060" + "21SN-001");
            var next = Register(s, "SO1001");
            Assert.Matches(@"0 / 1 +\| 1000 \| GREY", next);
            // After registering, the shipped serial SN-001 is no longer on any line, and item 1000
            // GREY keeps 1.
            Assert.DoesNotContain("SN-001", next);
        }

        [Fact]
        public void SalesReturn()
        {
            using var s = Open("Sales Returns", "SR1002");
            s.Do("scan A-02");
            s.Do("scan ]C10102000000000053" + "10LOT-B");
            Assert.Matches(@"0 / 1 +\| 1200 \| LOT-B", Register(s, "SR1002"));
        }

        [Fact]
        public void OutboundTransfer()
        {
            using var s = Open("Outbound Transfers", "TR1001");
            s.Do("scan B-01");
            // Scanning the plate in B-01 puts both into the scan context, shown as "[B-01
            // LP0001]".
            Assert.Contains("[B-01 LP0001]", s.Do("scan LP0001"));
            s.Do("scan 2000000000039");
            s.Do("type Quantity 3");
            Assert.Matches(@"0 / 1 +\| 1100", Register(s, "TR1001"));
            var plate = s.Server.Store.Query("WHSLicensePlateContents", "CLERK").Single(c => Store.S(c, "LicensePlateId") == "LP0001");
            // The plate's contents on the server drop by the 3 taken, down to 97.
            Assert.Equal(97m, Store.D(plate, "Quantity"));
        }

        [Fact]
        public void InboundTransfer()
        {
            using var s = Open("Inbound Transfers", "TR2001");
            s.Do("scan A-01");
            // The item number CHAIR-BLACK also works as a scan; two scans leave 1 on the line
            // after posting.
            s.Do("scan CHAIR-BLACK");
            s.Do("scan CHAIR-BLACK");
            Assert.Matches(@"0 / 1 +\| 1000", Register(s, "TR2001"));
        }

        [Fact]
        public void ShowPendingQuantityShowsWhatIsLeftOnTheLines()
        {
            using var s = new Session();
            s.SignIn("clerk", "clerk");
            // The setting "Show pending quantity" is turned on before the list is opened.
            s.Do("tap GoToSettingsCommand");
            s.Do("tap Show pending quantity");
            s.Do("back");
            OpenAndLock(s, "Receipts", "RE0001");
            s.Do("scan RECEIVE");
            s.Do("scan CHAIR-BLACK");
            // With the setting on, the first number is what is left: after two scans of 5 it shows
            // 5 − 2 = 3.
            Assert.Matches(@" 3 / 5 +\| 1000", s.Do("scan CHAIR-BLACK"));
        }

        // Signs in as the clerk, opens the list, opens the document by scanning its number there and locks it.
        internal static Session Open(string list, string no)
        {
            // The caller owns the returned session and disposes of it, which each test does with
            // using.
            var s = new Session();
            s.SignIn("clerk", "clerk");
            OpenAndLock(s, list, no);
            return s;
        }

        // From Home: opens the list, opens the document by scanning its number there and locks it.
        private static void OpenAndLock(Session s, string list, string no)
        {
            s.Until(list);
            s.Do("tap " + list);
            // The header marker shows that the scan opened this exact document, so a wrong list
            // fails here rather than later.
            Assert.Contains($"== {no} ==", s.Do("scan " + no));
            s.Do("tap Lock");
            // "[Send]" appears only once the lock has been granted, so every later scan runs on a
            // locked document.
            Assert.Contains("[Send]", s.Do("yes"));
        }

        // Send and register: the document is posted and closes; scanning its number in the list opens the next download.
        private static string Register(Session s, string no)
        {
            s.Do("tap Send");
            s.Do("tap " + WarehouseStrings.SendAndRegister);
            // Scanning the number again reopens the document as newly downloaded, so its lines
            // show the quantities left after posting.
            return s.Do("scan " + no);
        }
    }
}
