/*
 * Calls Nav SOAP web services and builds their URLs and SOAPAction names. CallWebService moves the
 * work to the thread pool. DoCallWebService then wraps the request object in a SOAP envelope,
 * posts it, and unwraps the response body into OUT. The URL helpers give system, page and codeunit
 * addresses with an optional tenant query, and the action helpers give the matching urn names for
 * callers to pass along. Errors are logged and raised as WarehouseConnectionException, except the
 * no-network check, which throws a plain Exception before any request is sent.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Plugin.Connectivity;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Resources;
using Warehouse.Services.Nav.Base;


namespace Warehouse.Services.Nav.Soap.Base
{
    public class NavWsService : NavService
    {
        public ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;

        protected async Task<OUT> CallWebService<IN, OUT>(string url, string action, IN requestBody)
        {
            // Llamada asíncrona para que no roce con el UI
            return await Task.Run(async () => await DoCallWebService<IN, OUT>(url, action, requestBody));
        }

        protected async Task<OUT> DoCallWebService<IN, OUT>(string url, string action, IN requestBody)
        {
            // The envelope is built before logging and before the connection check, so a request
            // object that fails to serialize throws before anything is logged.
            var content =  new StringContent(CreateSoapEnvelope<IN>(requestBody).OuterXml, Encoding.UTF8, "text/xml");


            var requestId = ConnectionLog.StartWebServiceCall(url, action);

            // Connection check
            if (!CanConnectToServer())
            {
                // This is raised outside the try block, so it is neither logged as a call error
                // nor wrapped.
                throw new Exception(string.Format(WarehouseStrings.ServerUnreachable, ConnectionSettings.ServerAddress));
            }

            try
            {
                var resultBody = default(OUT);
                HttpResponseMessage resp;
           
               resp = await HttpClientHelper.PostSoapAsync(action, url, content);
  
                // A non-success status is logged with the response and raised with a friendly
                // message. The catch below rethrows it unchanged.
                if (!resp.IsSuccessStatusCode)
                {
                    ConnectionLog.WebServiceError(url, action, requestId, resp);
                    throw new WarehouseConnectionException(resp, await ConnectionExceptionHelper.GetFriendlyErrorFromHttpResponse(resp, ConnectionExceptionHelper.RequestType.SOAP));
                }

                using (var streamReader = new StreamReader(await resp.Content.ReadAsStreamAsync()))
                {
                    var serializer = new XmlSerializer(typeof(SoapEnvelope<OUT>));
                    // The response must be a SOAP 1.1 Envelope, and OUT is read from the content
                    // of its Body element.
                    resultBody = (serializer.Deserialize(streamReader) as SoapEnvelope<OUT>).Body;
                }

                return resultBody;
            }
            catch (Exception exception)
            {
                // Si el error es el que lleva una respuesta no hacer nada, éste ya se loggeó y es el que se
                // envía en la excepción a controlar en la capa superior
                if (exception is WarehouseConnectionException)
                {
                    throw;
                }

                // Any other failure, such as a network or XML error, is logged and wrapped with
                // the URL and the original exception.
                ConnectionLog.WebServiceError(url, action, requestId, exception);
                throw new WarehouseConnectionException(ConnectionExceptionHelper.GetFriendlyErrorFromConnectionException(exception), url, exception);
                
            }
        }

        private XmlDocument CreateSoapEnvelope<T>(T requestBody)
        {
            // Without a declaration, the StringWriter's UTF-16 encoding is never named in text
            // that is later sent as UTF-8.
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = true,

            };

            var ns = new XmlSerializerNamespaces();
            // Binds the SOAP 1.1 envelope namespace to the "soap" prefix, giving soap:Envelope and
            // soap:Body elements.
            ns.Add("soap", "http://schemas.xmlsoap.org/soap/envelope/");

            var serializer = new XmlSerializer(typeof(SoapEnvelope<T>));

            string xmlRequest;

            using (var ms = new StringWriter())
            using (var writer = XmlWriter.Create(ms, settings))
            {
                // The request object is written as the Body element itself, so its members become
                // the children of soap:Body.
                var envelope = new SoapEnvelope<T>
                {
                    Body = requestBody,
                };

                serializer.Serialize(writer, envelope, ns);

                xmlRequest = ms.ToString();
            }

            var doc = new XmlDocument();
            doc.LoadXml(xmlRequest);

            return doc;
        }


        /*
            Url Characteristics
               {baseUrl}/SystemService                                        - TENANT SYSTEM SERVICE
               {baseUrl}/SystemService?tenant=<tenantID>                      - TENANT SYSTEM SERVICE
               {baseUrl}/Page/Customer                                        - ROLE SYSTEM SERVICE
               {baseUrl}/Page/Customer?tenant=<tenantID>                      - ROLE SYSTEM SERVICE
               {baseUrl}/{companyName}/Page/Customer                          - ROLE COMPANY
               {baseUrl}/{companyName}/Page/Customer?tenant=<tenantID>        - ROLE COMPANY
               {baseUrl}/{companyName}/Codeunit/Customer_API                  - ROLE COMPANY
               {baseUrl}/{companyName}/Codeunit/Customer_API?tenant=<tenantID>- ROLE COMPANY
         */

        // Sistema
        protected string GetSystemServiceUrl()
        {
            // System service address, with the tenant as its only query parameter, for example
            // "{base}/SystemService?tenant=t1".
            var url = WebServicesBaseURL + "/SystemService";
            if (!string.IsNullOrEmpty(TenantName))
            {
                url += "?tenant=" + TenantName;
            }

            return url;
        }

        // Página
        protected string GetPageUrl(string pageName)
        {
            return GetNavWebServiceUrl("Page", pageName);
        }

        // Codeunit
        protected string GetCodeunitUrl(string codeName)
        {
            return GetNavWebServiceUrl("Codeunit", codeName);
        }

        // URL Page y Codeunit son iguales cambiando el tipo
        private string GetNavWebServiceUrl(string type, string name)
        {
            // The company name goes in unescaped. Example: company Main, type Codeunit, name
            // WHSBins and no tenant give "{base}/Main/Codeunit/WHSBins".
            var url = WebServicesBaseURL + "/" + CompanyName + "/" + type + "/" + name;
            if (!string.IsNullOrEmpty(TenantName))
            {
                url += "?tenant=" + TenantName;
            }

            return url;
        }

        /*
            Action ejemplos

                Sistema :   "urn:microsoft-dynamics-schemas/nav/system/:Companies"   NO LLEVA TENANT

                page    :   {baseUrl}/{companyName}/Page/WHSCompany
                            "urn:microsoft-dynamics-schemas/page/whscompany:Read_Multiple"     LLEVA TENANT

                codeunit:  {baseUrl}/{companyName}/Codeunit/WHSCodeunits
                           "urn:microsoft-dynamics-schemas/codeunit/whscodeunits:RegisterPurchase"  LLEVA TENANT    
         */

        protected string GetSystemServiceAction(string methodName)
        {
            // System actions carry no company or tenant part; only the method name changes between
            // them.
            return "urn:microsoft-dynamics-schemas/nav/system/:" + methodName;
        }


        /// <summary>
        /// Pairs with GetPageUrl for the same page name.
        /// </summary>
        protected string GetPageAction(string pageName, string methodName)
        {
            return GetNavWebServiceAction("page", pageName, methodName);
        }

        protected string GetCodeunitAction(string codeName, string methodName)
        {
            return GetNavWebServiceAction("codeunit", codeName, methodName);
        }


        // Los mensajes de acción para página y codeunit son iguales cambiando el tipo, forzar minúsculas
        private string GetNavWebServiceAction(string type, string wsName, string methodName)
        {
            // Type and service name are lowercased, but the method name keeps its case. Example:
            // ("Codeunit", "WHSBins", "ReadAll") gives
            // "urn:microsoft-dynamics-schemas/codeunit/whsbins:ReadAll".
            type = type.ToLowerInvariant();
            wsName = wsName.ToLowerInvariant();

            return "urn:microsoft-dynamics-schemas/" + type + "/" + wsName + ":" + methodName;
        }

        private bool CanConnectToServer()
        {
            // Reports only whether the device has a network connection. The server may still not
            // answer.
            return CrossConnectivity.Current.IsConnected;
        }


    }
}
