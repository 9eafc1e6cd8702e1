/*
 * Each test drives the app in its own device process through Session, opens a document from Home
 * with OpenAtMain, acts on screens and then checks the screen text or the rows NavServer's store
 * holds for user ADMIN. The final test instead works on the local Realm database directly with
 * DocumentHelper and QuestionnaireHelper, and no session is started.
 */
using System.Linq;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// What a document offers besides its lines: header details and comments, an empty licence plate, questionnaires
    /// and printing; then the rule that holds posting back until the required questions are answered.
    /// </summary>
    public class DocumentExtrasTests
    {
        /// <summary>
        /// Signs in, taps EAST and then MAIN to reach Home, then opens the tile and the document;
        /// the caller owns the returned session and disposes it with using, which kills the device
        /// process, stops the server and deletes the data folder.
        /// </summary>
        private static Session OpenAtMain(string tile, string doc)
        {
            var s = new Session();
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap " + tile);
            s.Do("tap " + doc);
            return s;
        }

        // Comments come from a set of their own for warehouse, sales and purchase documents; each type has its page.
        [Theory]
        [InlineData("Receipts", "RE0001", "Vendor Shipment No.", "One pallet arrived slightly damaged.")]
        [InlineData("Sales Orders", "SO1001", "Ship-to Address", "Deliver to the back entrance.")]
        [InlineData("Purchase Orders", "PO1001", "Vendor", "Lot numbers are on the cans.")]
        public void DetailsShowTheHeaderAndItsComments(string tile, string doc, string field, string comment)
        {
            using var s = OpenAtMain(tile, doc);
            s.Do("tap Menu");
            s.Do("tap Details");
            // Until polls with "show" for up to 20 seconds and asserts, because the details and
            // comments may still be loading.
            var screen = s.Until(comment);
            Assert.Contains("== Details ==", screen);
            Assert.Contains(field, screen);
        }

        [Fact]
        public void EmptyLicensePlateIsFilledAndPlacedInTheBin()
        {
            using var s = OpenAtMain("Purchase Orders", "PO1001");
            // The document is locked and the lock confirmed before anything is scanned into it.
            s.Do("tap Lock");
            s.Do("tap OK");
            s.Do("scan A-01");
            s.Do("tap AddLicensePlateCommand");
            s.Do("type SelectedLicensePlateType Carton box");
            s.Do("tap LP0004");
            // The new plate shows in brackets next to the bin it was created in.
            Assert.Contains("[A-01 LP0004]", s.Do("tap OK"));
            // Two scans of the same barcode give the quantity 2 that the contents row is checked
            // for below.
            s.Do("scan 2000000000039");
            s.Do("scan 2000000000039");
            s.Do("tap Send");
            s.Do("tap Send and register");

            var store = s.Server.Store;
            // The single WHSLicensePlates row for LP0004 must carry the bin the plate was placed
            // in.
            Assert.Equal("A-01", (string)store.Query("WHSLicensePlates", "ADMIN").Single(p => (string)p["No"] == "LP0004")["BinCode"]);
            var contents = store.Query("WHSLicensePlateContents", "ADMIN").Single(c => (string)c["LicensePlateId"] == "LP0004");
            Assert.Equal(("1100", "A-01", 2m), ((string)contents["ItemNo"], (string)contents["BinCode"], (decimal)contents["Quantity"]));
            Assert.Empty(store.Query("WHSLicensePlateLines", "ADMIN"));     // the plate went with its document
        }

        // A new plate on a take document needs no bin, also as the server gives it back after a send; clearing it then
        // deletes the plate's own entry on the server, not the read-buffer entry of the same number (the paper's).
        [Fact]
        public void NewLicensePlateOfATakeDocumentIsSentAndCleared()
        {
            using var s = OpenAtMain("Outbound Transfers", "TR1001");
            s.Do("tap Lock");
            s.Do("tap OK");
            s.Do("tap AddLicensePlateCommand");
            s.Do("type SelectedLicensePlateType Carton box");
            s.Do("tap LP0004");
            s.Do("tap OK");
            s.Do("scan A-01");
            s.Do("scan 2000000000039");
            s.Do("type Quantity 4");
            s.Do("tap Send");
            Assert.Contains("Carton Box |  1 / 1  | LP0004", s.Do("tap 1"));
            s.Do("tap 1 Delete");
            s.Do("tap 1 Delete");
            s.Do("tap Send");
            var screen = s.Do("tap 1");
            Assert.Matches(@"4 / 4 +\| 1100", screen);
            Assert.DoesNotContain("LP0004", screen);
        }

        // The plate specified for PO1002 goes with its line: registered with the plate placed, the order is gone.
        [Fact]
        public void SpecifiedLicensePlateGoesWithItsDocument()
        {
            using var s = OpenAtMain("Purchase Orders", "PO1002");
            s.Do("tap Lock");
            s.Do("tap OK");
            s.Do("scan B-01");
            s.Do("tap Pending in bin");
            s.Do("tap All");
            s.Do("tap Euro Pallet");
            s.Do("tap +");
            s.Do("tap Send");
            // The starred entry is the required question; it is answered and DN- is typed in
            // before Send is tapped again.
            s.Do("tap Packaging undamaged? *");
            s.Do("type DN- DN-77");
            s.Do("tap Send");
            // The button is tapped through its resource string; once registered, PO1002 no longer
            // appears on the screen.
            Assert.DoesNotContain("PO1002", s.Do("tap " + WarehouseStrings.SendAndRegister));
        }

        [Fact]
        public void QuestionnairesOfTheLineAndTheDocumentAreAnsweredBeforeSending()
        {
            using var s = OpenAtMain("Shipments", "SH0002");
            s.Do("tap Lock");
            s.Do("tap OK");
            s.Do("scan SHIP");
            Assert.Contains("Seal number *", s.Do("scan 2000000000039"));    // the edit-line popup with the line's questions
            s.Do("type Seal 4711");
            s.Do("back");
            Assert.Contains("[Send] (disabled)", s.Do("tap Send"));         // the document's required question
            // The document's own answer enables Send; the later 12a turns it off again, so each
            // edit is checked anew.
            Assert.DoesNotContain("(disabled)", s.Do("type Seal 4711"));
            Assert.Contains("[Send] (disabled)", s.Do("type Seal 12a"));    // not digits only, though 4711 is kept
            Assert.DoesNotContain("(disabled)", s.Do("type Seal 0815"));
            s.Do("tap Send");
            s.Do("tap Send and register");

            var store = s.Server.Store;
            var answers = store.Query("WHSQuestionnaireAnswer", "ADMIN").Select(a => ((int)a["DocumentLineNo"], (string)a["Answer"]));
            // Answers are keyed by DocumentLineNo, 0 for the document and 10000 for the line;
            // ordering makes the check independent of the server's row order.
            Assert.Equal(new[] { (0, "0815"), (10000, "4711") }, answers.OrderBy(a => a.Item1));
            var line = store.Query("WHSShipmentLines", "ADMIN").Single(l => (string)l["No"] == "SH0002" && (int)l["LineNo"] == 10000);
            // The line's outstanding quantity is read after the single scan has been sent and
            // registered.
            Assert.Equal(9m, (decimal)line["QtyOutstanding"]);
        }

        // Shipment, purchase return and inbound transfer print with their own options (not the movement's).
        [Theory]
        [InlineData("Shipments", "SH0001", "Shipment", "Document|Packing list", "Packing list", "Item label")]
        [InlineData("Purchase Returns", "PR1001", "Purchase Return", "Return shipment", "Return shipment", null)]
        [InlineData("Inbound Transfers", "TR2001", "Inbound Transfer", "Transfer receipt", "Transfer receipt", "Item label")]
        public void DocumentAndLineLabelPrintWithTheServersOptions(string tile, string doc, string title, string options, string option, string label)
        {
            using var s = OpenAtMain(tile, doc);
            s.Do("tap Menu");
            // The picker shows the server's options joined by | inside parentheses.
            Assert.Contains($"({options})>", s.Do("tap PrintHeaderCommand"));
            s.Do("type SelectedOption " + option);
            s.Do("tap Print");
            s.Do("tap 1");
            var jobs = s.Server.Store.PrintJobs;
            // Assert.Single also fails if the header print produced more than one job.
            Assert.EndsWith($" printed 1 x {option} of {title} {doc}", Assert.Single(jobs));
            // A null label marks the purchase return, whose line print finds nothing to print.
            if (label == null)
            {
                Assert.Contains("Nothing on the screen", s.Do("tap PrintLineCommand"));
                return;
            }
            Assert.Contains($"<SelectedOption: \"{label}\"", s.Do("tap PrintLineCommand"));
            s.Do("type Quantity 2");
            s.Do("tap Print");
            Assert.EndsWith($" printed 2 x {label} of {title} {doc} line 10000", jobs.Last());
        }

        [Fact]
        public void PostingWaitsForTheRequiredAnswersOfTheDocumentThenOfItsLines()
        {
            // The local database is deleted first, so only the rows written below exist.
            Realm.DeleteRealm(App.RealmConfig);
            var realm = Realm.GetInstance(App.RealmConfig);
            // With licence plates off, only the questionnaire setting is switched on before the
            // helper checks.
            AppSettings.QuestionnairesEnabled = true;
            AppSettings.LicensePlatesEnabled = false;
            // QuestionnaireCode QC ties the receipt to the one required Boolean question added
            // below.
            var doc = new ReceiptHeader { Id = "RE9", No = "RE9", LocationCode = "MAIN", QuestionnaireCode = "QC" };
            realm.Write(() =>
            {
                realm.Add(new QuestionnaireLine { Id = "QC:10000", QuestionnaireCode = "QC", LineNo = 10000, IntQuestionType = (int)QuestionType.Boolean, Required = true });
                realm.Add(doc);
            });
            var helper = new DocumentHelper<ReceiptHeader, ReceiptLine>();

            // A status never worked out is worked out before the check.
            Assert.False(helper.CanDocumentBePosted(doc, out var error));
            Assert.Equal(WarehouseStrings.MissingDocumentAnswers, error);

            // The following assert shows that answering through the view model is enough for the
            // check to pass.
            new QuestionnaireHelper().GetQuestionAnswerViewModels("QC", doc)[0].BooleanValue = true;
            Assert.True(helper.CanDocumentBePosted(doc, out error));

            // A managed Realm object may only be changed inside a write transaction; the status
            // forced here makes the check report the lines' answers instead of the document's.
            realm.Write(() => doc.QuestionnaireStatus = QuestionnaireStatus.RelatedRequiredPending);
            Assert.False(helper.CanDocumentBePosted(doc, out error));
            Assert.Equal(WarehouseStrings.MissingLineAnswers, error);
        }
    }
}
