/*
 * Checks ConnectionSettings and AppSettings against the fixed values from OnPremise(). The tests
 * cover the demo defaults, the derived UserId, what the Checksum depends on, and the round trip
 * through the saved preferences, including how older stored server types and versions are read
 * back. They rely on a null assignment to AppSettings.ConnectionSettings making the next read load
 * what SaveConnectionSettings stored.
 */
using System.Threading.Tasks;
using Warehouse.Models;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>The connection settings and how AppSettings stores them.</summary>
    public class ConnectionSettingsTests
    {
        /// <summary>
        /// Builds a new instance on each call, so a changed or reloaded copy can be compared
        /// against an untouched one.
        /// </summary>
        private static ConnectionSettings OnPremise() => new ConnectionSettings
        {
            RemoteServerType = RemoteServerTypeId.OnPremise,
            NavVersion = NavVersionId.BC,
            ServerAddress = "erp.local",
            ServerInstance = "BC",
            ServerODataPort = 7148,
            ServerSoapPort = 7147,
            ServerSsl = true,
            ODataV4 = true,
            Timeout = 20000,
            Username = "clerk",
            Password = "secret",
            O365Domain = "",
            CompanyName = "Demo Warehouse Ltd"
        };

        [Fact]
        public void DemoValuesPointAtThisMachine()
        {
            var settings = OnPremise();

            settings.SetDemoValues();

            // SetDemoValues replaces the address, instance, ports, SSL, UseTraefik and credentials
            // but leaves the company name as it was.
            Assert.Equal(("localhost", "BC", 7048, 7047, false, false), (settings.ServerAddress, settings.ServerInstance,
                settings.ServerODataPort, settings.ServerSoapPort, settings.ServerSsl, settings.UseTraefik));
            Assert.Equal((NavVersionId.BC, "demo", "demo"), (settings.NavVersion, settings.Username, settings.Password));
            Assert.Equal("Demo Warehouse Ltd", settings.CompanyName);
        }

        [Theory]
        [InlineData("clerk", "CLERK")]
        [InlineData(null, "")]
        public void UserIdIsTheUserNameUpperCased(string username, string userId)
        {
            // UserId is the user name in upper case; a null name gives an empty string, not null.
            Assert.Equal(userId, new ConnectionSettings { Username = username }.UserId);
        }

        [Fact]
        public void ChecksumFollowsTheConnectionAndNotThePassword()
        {
            var settings = OnPremise();
            var checksum = settings.Checksum;

            settings.Password = "other";
            settings.Timeout = 5000;
            settings.Username = "CLERK";
            // Password, timeout and the case of the user name leave the checksum as it was, so
            // clerk and CLERK give the same value.
            Assert.Equal(checksum, settings.Checksum);

            settings.CompanyName = "Other Ltd";
            Assert.NotEqual(checksum, settings.Checksum);
            settings.CompanyName = "Demo Warehouse Ltd";
            settings.ServerODataPort = 7048;
            Assert.NotEqual(checksum, settings.Checksum);
            settings.ServerODataPort = 7148;
            settings.Username = "admin";
            // The company, the OData port and a different user name each change the checksum.
            Assert.NotEqual(checksum, settings.Checksum);
        }

        [Fact]
        public async Task SavedSettingsComeBackFromThePreferences()
        {
            AppSettings.ConnectionSettings = OnPremise();
            await AppSettings.SaveConnectionSettings();

            AppSettings.ConnectionSettings = null;
            var loaded = AppSettings.ConnectionSettings;

            Assert.Equal(OnPremise().Checksum, loaded.Checksum);
            // Password and timeout are not in the checksum, so they are compared by value to show
            // that they were stored too.
            Assert.Equal(("secret", 20000, true, NavVersionId.BC), (loaded.Password, loaded.Timeout, loaded.ODataV4, loaded.NavVersion));
        }

        [Theory]
        [InlineData(RemoteServerTypeId.BC, NavVersionId.BCSaaS, RemoteServerTypeId.Online)]
        [InlineData(RemoteServerTypeId.NOPREF, NavVersionId.BC, RemoteServerTypeId.OnPremise)]
        [InlineData(RemoteServerTypeId.OnPremise, NavVersionId.Nav2018, RemoteServerTypeId.OnPremise)]
        public async Task OlderStoredServerTypesAreMappedOnLoad(RemoteServerTypeId stored, NavVersionId version, RemoteServerTypeId loaded)
        {
            var settings = OnPremise();
            settings.RemoteServerType = stored;
            settings.NavVersion = version;
            AppSettings.ConnectionSettings = settings;
            await AppSettings.SaveConnectionSettings();

            AppSettings.ConnectionSettings = null;

            Assert.Equal(loaded, AppSettings.ConnectionSettings.RemoteServerType);
            // A stored BCSaaS version is read back as BC, together with the Online type; other
            // versions come back unchanged.
            Assert.Equal(version == NavVersionId.BCSaaS ? NavVersionId.BC : version, AppSettings.ConnectionSettings.NavVersion);
        }

        [Fact]
        public async Task ResetReappliesTheDemoValues()
        {
            var settings = OnPremise();
            settings.RemoteServerType = RemoteServerTypeId.DEMO;
            AppSettings.ConnectionSettings = settings;
            await AppSettings.SaveConnectionSettings();
            // This edit is made after saving, so only the reset decides whether it survives.
            AppSettings.ConnectionSettings.ServerAddress = "unsaved.edit";

            // Resetting a stored DEMO connection brings back the demo values in place of the
            // unsaved edit.
            AppSettings.ResetActiveConnectionSettings();

            Assert.True(AppSettings.DemoEnabled);
            Assert.Equal(("localhost", "demo"), (AppSettings.ConnectionSettings.ServerAddress, AppSettings.ConnectionSettings.Username));
        }
    }
}
