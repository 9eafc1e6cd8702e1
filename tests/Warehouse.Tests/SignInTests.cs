using System.Linq;
using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>The sign-in page: its errors, the company, the stored credentials, the master data and the location.</summary>
    public class SignInTests
    {
        /// <summary>Connects through the wizard with the setup code and stays on the sign-in page.</summary>
        private static Session Connected()
        {
            var s = new Session();
            s.Start();
            s.Do("tap Server Connection");
            s.Do("tap Start");
            s.Do("tap Next");
            s.Do("scan " + s.SetupCode());
            s.Do("tap Next");
            s.Do("tap Next");
            s.Do("tap Confirm");
            return s;
        }

        [Fact]
        public void SignInErrorsAreWordedAsTheCodeWordsThem()
        {
            using var s = Connected();

            Assert.Contains(WarehouseStrings.Unauthorized, s.Do("type PasswordEntry wrong"));
            s.Do("type UsernameEntry");
            Assert.Contains(WarehouseStrings.SpecifyValidUsername, s.Do("tap Sign in"));
            // The password field signs in when it is done.
            s.Do("type UsernameEntry admin");
            Assert.Contains(WarehouseStrings.SpecifyValidPassword, s.Do("type PasswordEntry"));
            s.Server.Stop();
            Assert.Contains(WarehouseStrings.OnPremConnectFailure, s.Do("type PasswordEntry admin"));
        }

        [Fact]
        public void CompanyCredentialsMasterDataAndLocation()
        {
            using var s = Connected();
            Assert.Contains("== Companies ==", s.Do("tap Demo Warehouse Ltd"));
            Assert.Contains("Company\n[Demo Warehouse Ltd]", s.Do("tap Demo Warehouse Ltd"));

            // Reload downloads the companies again with edited credentials; Restore takes back unsaved edits; Sign out
            // clears the stored credentials for good.
            s.Do("type UsernameEntry clerk");
            Assert.Contains(WarehouseStrings.Unauthorized, s.Do("tap ReloadButton"));
            Assert.Contains("<UsernameEntry: \"admin\">", s.Do("tap RestoreCredentialsButton"));
            s.Do("tap Sign out");
            Assert.Contains("<UsernameEntry: (User name)>", s.Do("tap RestoreCredentialsButton"));
            s.Do("type UsernameEntry admin");
            s.Do("type PasswordEntry admin");
            s.Until("== Home ==");

            // The server's features switch on questionnaires and licence plates, so their rows are listed too.
            int Rows(params string[] sets) => sets.Sum(set => s.Server.Store.Query(set, "ADMIN").Count);
            var sync = s.Do("tap GoToSyncPanelCommand");
            Assert.Contains($"Locations |  {s.Server.Store.Query("WHSLocations", "ADMIN").Count(l => (string)l["UserId"] == "ADMIN")}  |", sync);
            Assert.Contains($"Bins |  {Rows("WHSBins")}  |", sync);
            Assert.Contains($"Barcodes |  {Rows("WHSItemReferences", "WHSItemIdentifiers")}  |", sync);
            Assert.Contains($"Items |  {Rows("WHSItems")}  |", sync);
            Assert.Contains($"Item Variants |  {Rows("WHSItemVariants")}  |", sync);
            Assert.Contains($"Questionnaires |  {Rows("WHSQuestionnaireHeaders")}  |", sync);
            Assert.Contains($"Questionnaire Questions |  {Rows("WHSQuestionnaireLines")}  |", sync);
            Assert.Contains($"License Plate Types |  {Rows("WHSLicensePlateTypes")}  |", sync);
            s.Do("back");
            Assert.Contains("[MAIN]", s.Do("tap EAST"));
            var home = s.Do("tap MAIN");
            Assert.Contains("Receipts | 2", home);
            Assert.Contains("[MAIN]", home);
        }
    }
}
