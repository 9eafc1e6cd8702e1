/*
 * Builds the base URLs that derived services use to reach the remote server, reading the
 * connection settings from AppSettings. The constructor escapes the company name, then uses the
 * cloud URL builder when the remote server type is Online and the on-premises builder otherwise,
 * once for the OData endpoint and once for the SOAP "WS" endpoint. The URLs are computed only in
 * the constructor, so later changes to the settings do not affect an existing instance.
 */
using System;
using Warehouse.Models;

namespace Warehouse.Services.Nav.Base
{
    public abstract class NavService
    {
        protected NavService()
        {
            // A null company name becomes an empty string; a space is percent-encoded, so "My Co"
            // becomes "My%20Co".
            CompanyName = Uri.EscapeDataString(ConnectionSettings.CompanyName ?? "").Replace("+", "%20");
            var online = ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online;
            if (ConnectionSettings.UseTraefik)
            {
                // When UseTraefik is off, TenantName keeps its empty initial value.
                TenantName = "default";
            }
            var baseService = ConnectionSettings.ODataV4 ? "ODataV4" : "OData"; 
            ODataBaseURL = online ? GetSaaSInstanceUrl(baseService) : GetOnPremInstanceUrl(ConnectionSettings.ServerODataPort, baseService);
            WebServicesBaseURL = online ? GetSaaSInstanceUrl("WS") : GetOnPremInstanceUrl(ConnectionSettings.ServerSoapPort, "WS");
        }

        private ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;
        public string ODataBaseURL { get; set; }
        public string WebServicesBaseURL { get; set; }
        public string CompanyName { get; set; }
        public string TenantName { get; set; } = "";
       
        private string GetOnPremInstanceUrl(int port, string service)
        {
            var protocol = ConnectionSettings.ServerSsl ? "https" : "http";
            var serverInstance = ConnectionSettings.ServerInstance;
            if (ConnectionSettings.UseTraefik && !string.IsNullOrEmpty(service))
            {
                serverInstance += service == "WS" ? "soap" : "rest";
            }

            var url = $"{protocol}://{ConnectionSettings.ServerAddress}:{port}/{serverInstance}";
            if (!string.IsNullOrEmpty(service)) url += "/" + service;
            return url;
        }

        private string GetSaaSInstanceUrl(string service)
        {
            // The version is v1.0 with no server instance and v2.0 with one. No slash is inserted
            // between CloudServerAddress and the version, but one comes before each optional
            // domain, instance and service segment.
            var version = string.IsNullOrEmpty(ConnectionSettings.ServerInstance) ? "v1.0" : "v2.0";
            var url = AppSettings.CloudServerAddress + version;
            if (!string.IsNullOrEmpty(ConnectionSettings.O365Domain)) url += "/" + ConnectionSettings.O365Domain;
            if (!string.IsNullOrEmpty(ConnectionSettings.ServerInstance)) url += "/" + ConnectionSettings.ServerInstance;

            if (!string.IsNullOrEmpty(service)) url += "/" + service;
            return url;
        }
    }
}
