/*
 * Runs the app's connection wizard through a Session to set up each kind of server and then sign
 * in. It also checks the errors a phone would show for an unknown host or for SSL against a plain
 * port. The last test confirms that removing all documents clears the stored lines of every
 * document type. The sessions talk to a local NavServer. The Online tests point the cloud address
 * at it through a preferences file written before the app starts.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Realms;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using Warehouse.Services.Nav;
using Warehouse.Services.Sync;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>The connection wizard: on-premises by hand, Demo and Online, each ending in a sign-in.</summary>
    public class ConnectionTests
    {
        [Fact]
        public void OnPremisesSettingsTypedInTheWizardSurviveARestart()
        {
            using var s = new Session();
            s.Start();
            s.Do("tap Server Connection");
            s.Do("tap Start");
            s.Do("tap Next");
            // The address is typed as a URL; the summary after Next shows only its host,
            // localhost.
            s.Do("type Server http://localhost/BC");
            s.Do("type ServerInstance BC");
            s.Do("tap Ports");
            s.Do($"type SoapPort {s.Server.SoapPort}");
            s.Do($"type ODataPort {s.Server.ODataPort}");
            s.Do("tap UseSsl");
            s.Do("tap Credentials");
            s.Do("type Username admin");
            s.Do("type Password admin");
            s.Do("tap Next");
            s.Do("tap Demo Warehouse Ltd");
            Assert.Contains("Server: localhost", s.Do("tap Next"));
            s.Do("tap Confirm");
            // Quit through Do, which also takes the app's last output (Session.Quit leaves it for the next Start).
            s.Do("quit");

            // Starting again reads the saved server, instance and user name back onto the sign-in
            // page.
            var screen = s.Start();

            Assert.Contains("localhost | BC", screen);
            Assert.Contains("<UsernameEntry: \"admin\">", screen);
            s.Do("tap Sign in");
            s.Until("== Home ==");
        }

        [Fact]
        public void DemoNeedsNoCredentialsAndSignsInToThisMachine()
        {
            // The Demo choice signs in on this machine's default ports, so a server is started on
            // them. If one already runs there, the listener throws and the running one is used
            // instead.
            NavServer.Server demo = null;
            try
            {
                demo = NavServer.Server.Start();
            }
            catch (HttpListenerException)
            {
                // A NavServer already serves this machine's default ports.
            }
            try
            {
                using var s = new Session();
                s.Start();
                s.Do("tap Server Connection");
                s.Do("tap Start");
                s.Do("tap Demo Environment");
                Assert.Contains("demo environment", s.Do("tap Next"));
                var login = s.Do("tap Confirm");
                Assert.Contains("Demo Environment", login);
                Assert.DoesNotContain("UsernameEntry", login);

                s.Do("tap Sign in");
                s.Until("== Home ==");
            }
            finally
            {
                // Stops the server only if this test started it.
                demo?.Stop();
            }
        }

        [Fact]
        public void OnlineSignsInWithMicrosoft365AndListsTheEnvironments()
        {
            using var s = new Session();
            OpenOnlineSignIn(s);
            // The Online sign-in shows the account it got; Next then lists the environments the
            // server returns.
            Assert.Contains("user@warehouse.test", s.Do("tap Sign in"));
            var environments = s.Do("tap Next");
            Assert.Contains("Production", environments);
            Assert.Contains("Sandbox", environments);
            s.Do("tap Production");
            s.Do("tap Next");
            s.Do("tap Demo Warehouse Ltd");
            Assert.Contains("Environment: Production", s.Do("tap Next"));
            Assert.Contains("user@warehouse.test", s.Do("tap Confirm"));

            s.Do("tap Sign in");
            s.Until("== Home ==");
        }

        [Fact]
        public void OnlineShowsARefusedAccountOrAnUnreachableServerOnTheSignInStep()
        {
            // This account is one the server refuses, and the sign-in step reports it as
            // Unauthorized.
            using var s = new Session(("WAREHOUSE_M365_USER", "nobody@warehouse.test"));
            OpenOnlineSignIn(s);
            s.Do("tap Sign in");
            Assert.Contains(WarehouseStrings.Unauthorized, s.Do("tap Next"));
            // With the server stopped, Next must report the failure rather than crash the app.
            s.Server.Stop();
            Assert.DoesNotContain("crash:", s.Do("tap Next"));
        }

        // Provisions the phone with the cloud address pointing at this machine and goes through the wizard to the
        // Online choice's sign-in step.
        private static void OpenOnlineSignIn(Session s)
        {
            // Written before Start so that the app reads the cloud address on launch; the doubled
            // braces are the literal braces of the JSON.
            File.WriteAllText(Path.Combine(s.DataDir, "preferences.json"), $"{{\"CloudServerAddress\":\"http://localhost:{s.Server.ODataPort}/\"}}");
            s.Start();
            s.Do("tap Server Connection");
            s.Do("tap Start");
            s.Do("tap Business Central Online");
            s.Do("tap Next");
        }

        [Fact]
        public void AnUnknownServerAndSslAgainstAPlainPortAreReportedAsOnAPhone()
        {
            using var s = new Session();
            s.Start();
            s.Do("tap Server Connection");
            s.Do("tap Start");
            s.Do("tap Next");
            // A code without a version keeps the one chosen on the page.
            Assert.Contains("<Server: \"nohost.invalid\">", s.Do("scan " + s.SetupCode().Replace("localhost", "nohost.invalid").Replace(",\"NavVersion\":\"BC\"", "")));
            Assert.Contains(string.Format(WarehouseStrings.NameResolutionFailure, "nohost.invalid"), s.Do("tap Next"));
            // The same setup code with Ssl set to true aims SSL at the server's plain port, which
            // gives the on-premises secure channel message.
            s.Do("scan " + s.SetupCode().Replace("\"Ssl\":false", "\"Ssl\":true"));
            Assert.Contains(WarehouseStrings.SecureChannelFailureOnprem, s.Do("tap Next"));
        }

        [Fact]
        public void TheWizardOpenedFromTheSettingsReturnsToTheSignInEachTime()
        {
            using var s = new Session();
            s.SignIn();
            s.Do("tap GoToSettingsCommand");
            s.Do("tap Environment");
            // Cancel returns to the sign-in, and so does Confirm after the full pass below.
            s.Do("tap Cancel");
            s.Do("tap Sign in");
            s.Until("== Home ==");
            s.Do("tap GoToSettingsCommand");
            s.Do("tap Environment");
            s.Do("tap Start");
            s.Do("tap Next");
            // A setup code carrying clerk's credentials fills the steps, so the sign-in page comes
            // back with that user.
            s.Do("scan " + s.SetupCode("clerk", "clerk"));
            s.Do("tap Next");
            s.Do("tap Next");
            Assert.Contains("<UsernameEntry: \"clerk\">", s.Do("tap Confirm"));
            s.Do("tap Sign in");
            s.Until("== Home ==");
        }

        [Fact]
        public async Task ChangingTheConnectionRemovesTheLinesOfEveryDocumentType()
        {
            Phone.Start();
            // Sets a ServicesHelper only if none exists yet, keeping one that an earlier test may
            // have made.
            App.ServicesHelper ??= new ServicesHelper();
            // Deleting the realm first leaves only the three lines written below.
            Realm.DeleteRealm(App.RealmConfig);
            var realm = Realm.GetInstance(App.RealmConfig);
            realm.Write(() =>
            {
                realm.Add(new ReceiptLine { Id = "R" });
                realm.Add(new SalesOrderLine { Id = "SO" });
                realm.Add(new SalesReturnLine { Id = "SR" });
            });

            // Every line type must be emptied: receipts as well as sales orders and sales returns.
            await SyncManager.RemoveAllDocuments();

            Assert.Empty(realm.All<ReceiptLine>());
            Assert.Empty(realm.All<SalesOrderLine>());
            Assert.Empty(realm.All<SalesReturnLine>());
        }
    }
}
