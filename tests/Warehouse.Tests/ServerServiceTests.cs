using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Realms;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using Warehouse.Services;
using Warehouse.Services.Nav;
using Warehouse.Services.Nav.OData;
using Warehouse.Services.Nav.OData.Models;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>
    /// The phone's Xamarin.Forms platform, started once as MainActivity starts it, so that DependencyService finds
    /// the head's services (HTTP handler, ...) and Application can be created.
    /// </summary>
    static class Phone
    {
        private static readonly object Gate = new object();
        private static bool _started;

        public static void Start()
        {
            lock (Gate)
            {
                if (_started)
                    return;
                // The head's assembly is loaded before DependencyService first looks for [assembly: Dependency].
                _ = typeof(Warehouse.Droid.MainActivity).Assembly;
                Xamarin.Forms.Forms.Init(new Android.App.Activity(), null);
                _started = true;
            }
        }
    }

    /// <summary>
    /// The app's own OData and SOAP services, called as ServicesHelper and DocumentHelper call them, against
    /// NavServer on free loopback ports (a fresh server and an empty store for each test).
    /// </summary>
    public class ServerServiceTests : IDisposable
    {
        private readonly NavServer.Server _server;
        private readonly Realm _realm;

        public ServerServiceTests()
        {
            Phone.Start();
            _server = NavServer.Server.Start(0, 0);
            Realm.DeleteRealm(App.RealmConfig);
            _realm = Realm.GetInstance(App.RealmConfig);
            App.ServicesHelper = new ServicesHelper();
            AppSettings.ActiveLocationCode = "MAIN";
            SignIn("admin", "admin");
        }

        public void Dispose() => _server.Stop();

        private void SignIn(string user, string password)
        {
            AppSettings.ConnectionSettings = new ConnectionSettings
            {
                RemoteServerType = RemoteServerTypeId.OnPremise,
                NavVersion = NavVersionId.BC,
                ServerAddress = "localhost",
                ServerInstance = "BC",
                ServerODataPort = _server.ODataPort,
                ServerSoapPort = _server.SoapPort,
                ServerSsl = false,
                ODataV4 = true,
                Timeout = 10000,
                Username = user,
                Password = password,
                CompanyName = "Demo Warehouse Ltd"
            };
        }

        [Fact]
        public async Task ContainsFilterIsReadPageByPage()
        {
            var filters = new List<ODataFilter> { new ODataFilter { Field = "No", Value = "00", FilterType = ODataFilterType.Contains } };

            var firstPage = await new NavODataService<WHSItem>().GetPage(1, filters, 3);
            var syncId = await new NavSyncHelper<Item, WHSItem> { PageCount = 3 }.Download(filters);

            Assert.Equal(3, firstPage.PageData.Count);
            Assert.True(firstPage.HasNextPage);
            Assert.Equal(new[] { "1000", "1100", "1200", "1300" }, _realm.All<Item>().Where(i => i.SyncId == syncId).Select(i => i.No).ToList().OrderBy(no => no));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task WrongPasswordGivesTheUnauthorizedMessage(bool soap)
        {
            SignIn("admin", "wrong");

            var ex = await Assert.ThrowsAsync<WarehouseConnectionException>(() => soap
                ? App.ServicesHelper.Lock(Receipt("RE0001"))
                : App.ServicesHelper.DownloadCompanies());

            Assert.Equal(WarehouseStrings.Unauthorized, ex.Message);
        }

        [Theory]
        [InlineData(WarehouseDocType.Receipt, "RE0001")]
        [InlineData(WarehouseDocType.PurchaseOrder, "PO1001")]
        public async Task LockIsKeptForItsUserAndRefusedToAnother(WarehouseDocType type, string no)
        {
            var doc = type == WarehouseDocType.Receipt ? (IDocumentHeader)Receipt(no) : new PurchaseOrderHeader { No = no, LocationCode = "MAIN", IntDocType = (int)type };

            await App.ServicesHelper.Lock(doc);
            SignIn("clerk", "clerk");
            var ex = await Assert.ThrowsAsync<WarehouseConnectionException>(() => App.ServicesHelper.Lock(doc));

            Assert.Contains("ADMIN", ex.Message);
        }

        [Fact]
        public async Task RegisteredReceiptQuantitiesShowOnTheNextDownload()
        {
            var services = App.ServicesHelper;
            await services.UpdateSettingsFromServer();
            await services.DownloadDocuments<ReceiptHeader>(true, false, false);
            var doc = _realm.All<ReceiptHeader>().Single(h => h.No == "RE0001");
            await services.Lock(doc);
            var helper = new DocumentHelper<ReceiptHeader, ReceiptLine>();
            Assert.True(await helper.DownloadDataFromServer(doc, true));
            var paper = Line(10000);
            var chairs = Line(20000);
            _realm.Write(() =>
            {
                paper.SelectedQuantity = 8;
                paper.Modified = true;
                chairs.SelectedQuantity = 5;
                chairs.Modified = true;
            });

            Assert.True(await helper.SendToServer(doc, post: true, showLoadingDialog: false));

            // SendToServer downloads the document again after registering it.
            Assert.Equal(12, Line(10000).QtyOutstanding);
            Assert.Null(Line(20000));
            Assert.True(string.IsNullOrEmpty(_realm.All<ReceiptHeader>().Single(h => h.No == "RE0001").AssignedUserId));
        }

        private ReceiptLine Line(int lineNo) =>
            _realm.All<ReceiptLine>().SingleOrDefault(l => l.No == "RE0001" && l.LineNo == lineNo && l.ParentLineId == null);

        private static ReceiptHeader Receipt(string no) =>
            new ReceiptHeader { Id = no, No = no, LocationCode = "MAIN", IntDocType = (int)WarehouseDocType.Receipt };
    }
}
