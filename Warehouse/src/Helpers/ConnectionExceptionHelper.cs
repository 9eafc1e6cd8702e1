/*
 * Turns connection exceptions and failed HTTP responses into user-facing messages drawn from
 * WarehouseStrings. For exceptions, an inner WebException's status is checked first, then the
 * exception's type name and message text, then cancellation. The configured server type (Online or
 * not) picks between online and on-premises wording. For responses, the switch on status code uses
 * fixed messages for some codes. For 400 and 500 it reads the body through GetServerErrorMessage,
 * which passes it to the SOAP XML, OData JSON or raw-text reader according to the RequestType the
 * caller supplies.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.OData;

namespace Warehouse.Helpers
{
    public class ConnectionExceptionHelper
    {
        public enum RequestType
        {
            Undefined,
            OData,
            SOAP
        }

        public static string GetFriendlyErrorFromConnectionException(Exception ex)
        {
            var settings = AppSettings.ConnectionSettings;
            // A wrapped WebException always decides the result: any status not listed returns the
            // inner message, so the name and message checks below never run for it.
            if (ex.InnerException != null && ex.InnerException is WebException innerEx)
            {
                switch (innerEx.Status)
                {
                    case WebExceptionStatus.TrustFailure:
                        return WarehouseStrings.TrustFailure;
                    
                    case WebExceptionStatus.SecureChannelFailure:
                        // Only RemoteServerTypeId.Online gets the online wording; every other
                        // server type gets the on-premises text.
                        return settings.RemoteServerType == RemoteServerTypeId.Online
                            ? WarehouseStrings.SecureChannelFailureOnline
                            : WarehouseStrings.SecureChannelFailureOnprem;

                    case WebExceptionStatus.ConnectFailure:
                        return settings.RemoteServerType == RemoteServerTypeId.Online
                            ? WarehouseStrings.SaasConnectFailure
                            : WarehouseStrings.OnPremConnectFailure;

                    default:
                        return innerEx.Message;
                }
            }

            // Matching the simple type name catches any exception class called
            // UnknownHostException or SocketException, whatever its namespace. The Contains checks
            // are case-sensitive substring matches.
            var exceptionName = ex.GetType().Name;
            // The name-resolution message is formatted with the configured server address, not the
            // host from the failing request.
            if (exceptionName == "UnknownHostException" || ex.Message.Contains("No such host is known"))
                return string.Format(WarehouseStrings.NameResolutionFailure, settings.ServerAddress);

            if (exceptionName == "SocketException" || ex.Message.Contains("Failed to connect to"))
            {
                return settings.RemoteServerType != RemoteServerTypeId.Online
                    ? WarehouseStrings.OnPremConnectFailure
                    : WarehouseStrings.SaasConnectFailure;
            }

            // TaskCanceledException derives from OperationCanceledException, so HttpClient
            // timeouts land here too.
            if (ex is OperationCanceledException)
                return WarehouseStrings.Timeout;

            return ex.Message;
        }

        public static async Task<string> GetFriendlyErrorFromHttpResponse(HttpResponseMessage httpResponseMessage, RequestType requestType)
        {
            // Prefers the reason phrase. When it is blank, the StatusCode name is used, e.g.
            // "NotFound", or the bare number for codes the enum doesn't name.
            string friendlyExMsg = !string.IsNullOrWhiteSpace(httpResponseMessage?.ReasonPhrase)
                ? httpResponseMessage.ReasonPhrase 
                : httpResponseMessage?.StatusCode.ToString();
            
            var requestUri = httpResponseMessage.RequestMessage?.RequestUri.AbsoluteUri;
            var requestPath = httpResponseMessage.RequestMessage?.RequestUri?.LocalPath;
            // LocalPath excludes the query string, and the lowercase suffix test makes
            // ".../Company?$top=1" count as a companies request.
            var isCompaniesRequest = requestPath != null && requestPath.ToLower().EndsWith("/company");
            var isWhsLocationsRequest = requestPath != null && requestPath.ToLower().EndsWith("/whslocations");

            switch (httpResponseMessage.StatusCode)
            {                
                case HttpStatusCode.Unauthorized:
                    return WarehouseStrings.Unauthorized;

                case HttpStatusCode.NotFound:
                    return isCompaniesRequest
                        ? WarehouseStrings.DownloadCompanies404
                        : isWhsLocationsRequest
                            ? WarehouseStrings.CheckWarehouseInstalled
                            : $"{friendlyExMsg}: {requestUri}";

                case HttpStatusCode.BadRequest:
                    // For companies, the server text is wrapped in the ServerBadRequest format.
                    // Otherwise it is returned as is and may be null.
                    if (isCompaniesRequest)
                    {
                        var serverMsg = await GetServerErrorMessage(httpResponseMessage, requestType);
                        return string.Format(WarehouseStrings.ServerBadRequest, serverMsg);
                    }
                    else
                    {
                        return await GetServerErrorMessage(httpResponseMessage, requestType);
                    }

                case HttpStatusCode.InternalServerError:
                    // Falls back to the reason phrase when the parser finds nothing.
                    return await GetServerErrorMessage(httpResponseMessage, requestType) ?? friendlyExMsg;

                case HttpStatusCode.ServiceUnavailable:
                    return WarehouseStrings.ServiceUnavailable;

                default:
                    break;
            }

            // Codes not handled above, e.g. 403, return just the reason phrase or code name.
            return friendlyExMsg;
        }

        /// <summary>
        /// Deserializes the body as a SOAP envelope and returns the fault string. Any read or parse
        /// failure is written to the console and yields null.
        /// </summary>
        private static async Task<string> GetSoapError(HttpResponseMessage httpResponseMessage)
        {
            string errorMsg = null;
            if (httpResponseMessage?.Content == null) return null;
            try
            {
                var contentStream = await httpResponseMessage.Content.ReadAsStreamAsync();
                var xmlSerializer = new XmlSerializer(typeof(SoapEnvelope<ErrorBody>));
                var soapEnvelope = xmlSerializer.Deserialize(contentStream) as SoapEnvelope<ErrorBody>;
                errorMsg = soapEnvelope.Body?.Fault?.FaultString;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return errorMsg;
        }
        
        /// <summary>
        /// First tries the full OData error shape, preferring the inner error message. If that
        /// throws, it retries with the simple shape, then falls back to the reason phrase. If
        /// ReadAsStringAsync itself fails, content stays null and both parses throw.
        /// </summary>
        private static async Task<string> GetODataError(HttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage?.Content == null) return null;
            
            string content = null;
            string errorMsg;
            try
            {
                content = await httpResponseMessage.Content.ReadAsStringAsync();
                var odataError = JsonConvert.DeserializeObject<ODataError>(content);
                errorMsg = odataError?.Error?.InnerError?.Message ?? odataError?.Error?.Message?.Value;
            }
            catch (Exception ex)
            {
                try
                {
                    var odataError = JsonConvert.DeserializeObject<ODataErrorSimple>(content);
                    errorMsg = odataError.Error?.Message;
                }
                catch
                {
                    errorMsg = httpResponseMessage?.ReasonPhrase;
                }
            }

            // The raw body is used only when parsing produced nothing. For example, a JSON body
            // whose error fields are all absent returns the whole JSON text.
            if (string.IsNullOrEmpty(errorMsg) && !string.IsNullOrWhiteSpace(content))
            {
                errorMsg = content;
            }

            return errorMsg;
        }
        
        /// <summary>
        /// Returns the body unparsed; a read failure is logged to the console and gives null.
        /// </summary>
        private static async Task<string> GetContentError(HttpResponseMessage httpResponseMessage)
        {
            string errorMsg = null;
            if (httpResponseMessage?.Content == null) return null;
            try
            {
                errorMsg = await httpResponseMessage.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return errorMsg;
        }

        private static async Task<string> GetServerErrorMessage(HttpResponseMessage httpResponseMessage, RequestType requestType)
        {
            if (httpResponseMessage?.Content == null) return null;

            // Undefined and any other value fall through to the raw-text reader.
            switch (requestType)
            {
                case RequestType.OData: return await GetODataError(httpResponseMessage);
                case RequestType.SOAP:  return await GetSoapError(httpResponseMessage);
                default:                return await GetContentError(httpResponseMessage);
            }            
        }
    }
}
