/*
 * Reads pages of T rows from a Nav OData service. GetPage turns a 1-based page number into $skip
 * and $top on an ODataUrl and runs the request on the thread pool. The JSON is read in the shape
 * that matches the configured Nav version. GetNextPage follows the server's nextLink, or a URL
 * built here when the last page was full but the server sent no link. Failures are logged in
 * ConnectionLog and raised as WarehouseConnectionException, except the no-network case, which
 * throws a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services.Nav.Base;
using Warehouse.Services.Nav.OData.Nav2013;

namespace Warehouse.Services.Nav.OData
{
    public class NavODataService<T> : NavService
    {
        public ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;

        private string _serviceName;

        public string ServiceName
        {
            get
            {
                // With no name set, the service name comes from T. These four model names map to
                // fixed names, and any other name gets an "s" appended: WHSItem gives "WHSItems",
                // and WHSCompany gives "Company".
                var serviceDictionary = new Dictionary<string, string>
                {
                    {"WHSCompany", "Company"},
                    {"WHSReadBuffer", "WHSReadBuffer"},
                    { "WHSReclassBuffer", "WHSReclassBuffer" },
                    { "WHSQuestionnaireAnswer", "WHSQuestionnaireAnswer" }
                };

                if (_serviceName == null)
                {
                    var modelName = typeof(T).Name;
                    
                    if (!serviceDictionary.ContainsKey(modelName))
                    {
                        return modelName + "s";
                    }
                    else
                    {
                        return serviceDictionary[modelName];
                    }

                }
                else
                {
                    return _serviceName;
                }

            }
            set => _serviceName = value; // Lo usa BarcodeSyncHelper.cs
        }

        protected ODataUrl GetNavOdataUrl(string name)
        {
            // ODataVersion follows the ODataV4 setting, 4 when it is on and 3 otherwise, and
            // ODataUrl passes it on to each filter.
            return new ODataUrl()
            {
                CompanyName = this.CompanyName,
                ODataBaseURL = this.ODataBaseURL,
                ServiceName = name,
                Tenant = this.TenantName,
                ODataVersion = ConnectionSettings.ODataV4 ? 4 : 3
            };
        }

        public async Task<ODataListResponse<T>> GetPage(int page, List<ODataFilter> filters)
        {
            // Without a page size, pages hold as many rows as a sync page: 10000 with ODataV4, else 1000.
            return await GetPage(page, filters, ConnectionSettings.ODataV4 ? 10000 : 1000);


        }
        public async Task<ODataListResponse<T>> GetPage(int page, int pageSize)
        {
            return await GetPage(page, null, pageSize);
        }

        public async Task<ODataListResponse<T>> GetPage(int page, List<ODataFilter> filters, int pageSize)
        {
            // Task.Run keeps the request and the JSON parsing off the calling thread.
            return await Task.Run(() => DoGetPage(page, filters, pageSize));
        }

        public async Task<ODataListResponse<T>> GetNextPage(ODataListResponse<T> prevPage)
        {
            // A URL built here is tried first. Otherwise the server's nextLink is followed.
            // HasNextPage reports whether either one is set.
            if (prevPage.NextUrl != null)
            {
                return await Task.Run(() => DoGetPage(prevPage.NextUrl));
            }

                return await Task.Run(() => DoGetPage(prevPage.NextLink));

        }

        private async Task<ODataListResponse<T>> DoGetPage(int page, List<ODataFilter> filters, int pageSize)
        {
            // Creo url
            var url = GetNavOdataUrl(ServiceName);

            url.Filters = filters;
            url.Top = pageSize;
            // Pages are 1-based. Page 3 with size 1000 gives $skip=2000 and $top=1000. Page 1
            // gives skip 0, which the URL leaves out.
            url.Skip = pageSize * (page - 1);

            return await DoGetPage(url);
        }

        private async Task<ODataListResponse<T>> DoGetPage(ODataUrl url)
        {
            var odataResponse = await DoGetPage(url.Url);
            // A full page with no server nextLink is taken to mean more rows may follow, so this
            // same URL, with Skip moved on by Top, becomes NextUrl. Example: Top 1000 and Skip 0
            // with 1000 rows back gives a NextUrl with Skip 1000, while a page of 400 rows ends
            // paging. When the total is an exact multiple of Top, the last request returns an
            // empty page.
            if (odataResponse.NextLink == null && url.Top == odataResponse.PageData?.Count)
            {
                url.Skip += url.Top;
                odataResponse.NextUrl = url;
            }

            return odataResponse;

        }

        private async Task<ODataListResponse<T>> DoGetPage(string url)
        {

            // The download is logged before the connection check, so an attempt made offline also
            // gets a log entry with its error.
            var requestId = ConnectionLog.StartDownload(url, ServiceName);

            // Connection check
            if (!CanConnectToServer())
            {
                // This is thrown before the try block, so it stays a plain Exception and is not
                // wrapped as WarehouseConnectionException.
                var exConn = new Exception(string.Format(WarehouseStrings.ServerUnreachable, ConnectionSettings.ServerAddress));
                ConnectionLog.DownloadError(url, ServiceName, requestId, exConn);
                throw exConn;
            }

            var ret = new ODataListResponse<T>();
            try
            {

                var webResponse = await HttpClientHelper.GetOdataAsync(url);
                if (!webResponse.IsSuccessStatusCode)
                {
                    ConnectionLog.DownloadError(url, ServiceName, requestId, webResponse);
                    throw new WarehouseConnectionException(webResponse, await ConnectionExceptionHelper.GetFriendlyErrorFromHttpResponse(webResponse, ConnectionExceptionHelper.RequestType.OData));
                }

                using (var streamReader = new StreamReader(await webResponse.Content.ReadAsStreamAsync()))
                using (var jsonReader = new JsonTextReader(streamReader))
                {
                    var serializer = new JsonSerializer();

                    // Nav2013 servers answer in the older "d"/"results" shape. Every other version
                    // is read as "value" plus "@odata.nextLink".
                    ret = ConnectionSettings.NavVersion == NavVersionId.Nav2013 ? serializer.Deserialize<ODataListResponse70<T>>(jsonReader).AsODataListResponse() : serializer.Deserialize<ODataListResponse<T>>(jsonReader);

                    // EndDownload is logged only after the body has been parsed, so a parse
                    // failure is logged as an error instead.
                    ConnectionLog.EndDownload(url,ServiceName,requestId,webResponse);
                }

                return ret;
            }
            catch (Exception exception)
            {
                // Si el error es el que lleva una respuesta no hacer nada, éste ya se loggeó y es el que se
                // envía en la excepción a controlar en la capa superior
                if (exception is WarehouseConnectionException)
                {
                    throw;
                }


                // Network and JSON errors arrive here. They are logged, then wrapped with a
                // friendly message, the URL and the original exception.
                ConnectionLog.DownloadError(url,ServiceName,requestId,exception);
                throw new WarehouseConnectionException(ConnectionExceptionHelper.GetFriendlyErrorFromConnectionException(exception), url, exception);
            }
        }

        private bool CanConnectToServer()
        {
            // Reflects only whether the device has a network connection, not whether the server
            // answers.
            return CrossConnectivity.Current.IsConnected;
        }

    }
}
