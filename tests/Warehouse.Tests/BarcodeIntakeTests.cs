using Warehouse.Resources;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// Barcode intake on a scanning page: each maker's scanner, the manual popup, the camera (one code or several), GS1
    /// labels and the error alert setting. The keyboard wedge: StartTests.
    /// </summary>
    public class BarcodeIntakeTests
    {
        private const string GS = "\u001d";

        [Theory]
        [InlineData("Newland")]
        [InlineData("CipherLab")]
        [InlineData("alps")]
        [InlineData("Honeywell")]
        public void MakersScannerDeliversToThePage(string maker)
        {
            using var s = new Session(("WAREHOUSE_DEVICE_MANUFACTURER", maker));
            s.Start();
            s.Do("tap Server Connection");
            s.Do("tap Start");
            s.Do("tap Next");
            Assert.Contains("<Server: \"localhost\">", s.Do("scan " + s.SetupCode()));
        }

        [Fact]
        public void PopupCameraMultiScanAndGs1ReachThePageWithTheChosenAlert()
        {
            using var s = new Session(("WAREHOUSE_DEVICE_MANUFACTURER", "Zebra Technologies"));
            s.SignIn();
            s.Do("tap EAST");
            s.Do("tap MAIN");
            s.Do("tap GoToSettingsCommand");
            s.Do("type \"Error alert\" " + WarehouseStrings.AlertVibrate);
            s.Do("back");
            Assert.Contains("alerts so far: 0 tones, 1 vibrations", s.Do("scan NOSUCH"));
            s.Do("tap GoToSettingsCommand");
            s.Do("type \"Error alert\" " + WarehouseStrings.AlertBoth);
            s.Do("back");
            Assert.Contains("alerts so far: 1 tones, 2 vibrations", s.Do("scan NOSUCH"));

            // Typed into the popup, or scanned while it is open; after Back has closed it, a scan goes to the page.
            s.Do("tap BarcodeToolbarItem");
            s.Do("type Barcode RE0002");
            Assert.Contains("== RE0002 ==", s.Do("tap OK"));
            s.Do("back");
            s.Do("tap BarcodeToolbarItem");
            Assert.Contains("<BarcodeEntry: \"RE0001\">", s.Do("scan RE0001"));
            Assert.Contains("== RE0001 ==", s.Do("tap OK"));
            s.Do("back");
            s.Do("tap BarcodeToolbarItem");
            s.Do("back");
            Assert.Contains("== RE0002 ==", s.Do("scan RE0002"));
            s.Do("back");

            s.Do("tap BarcodeToolbarItem");
            s.Do("tap ScanPhotoCommand");
            Assert.Contains("== " + WarehouseStrings.Camera + " ==", s.Do("no"));
            Assert.Contains("<BarcodeEntry: \"RE0001\">", s.Do("scan RE0001"));
            Assert.Contains("== RE0001 ==", s.Do("tap OK"));
            s.Do("back");

            // Several codes at once from the camera (a GS1-128 label as the camera reads it), then a GS1 label from
            // the scanner: the variable-length count ends at its group separator.
            s.Do("tap Inventory");
            s.Do("tap BarcodeToolbarItem");
            s.Do("tap ScanPhotoCommand");
            s.Do("tap " + WarehouseStrings.MultiScan);
            s.Do("scan A-02");
            s.Do("scan ]C1" + "0102000000000053" + "3710" + GS + "10LOT-B");
            Assert.Contains("Wall Paint White 5 l |  10  | 1200 | LOT-B", s.Do("tap OK"));
            Assert.Contains("Wall Paint White 5 l |  5  | 1200 | LOT-A", s.Do("scan 0102000000000053" + "3705" + GS + "10LOT-A"));
        }
    }
}
