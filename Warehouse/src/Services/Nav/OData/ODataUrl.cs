/*
 * Builds the address of an OData request from the base URL, company, service, filters, paging and
 * tenant. Url is recomputed on every read, and every read also sets each filter's ODataVersion to
 * this URL's version.
 */
using System.Collections.Generic;
using System.Linq;

namespace Warehouse.Services.Nav.OData
{
    public class ODataUrl
    {
        public string ODataBaseURL { get; set; }
        public string CompanyName { get; set; }
        public string ServiceName { get; set; }
        public string Tenant { get; set; }

        public string Url => ComposeUrl();

        public List<ODataFilter> Filters { get; set; }

        public int Skip { get; set; }
        public int Top { get; set; }

        public string NextLink { get; set; }

        public int ODataVersion { get; set; } = 3;

        public ODataUrl()
        {
            Filters = new List<ODataFilter>();
        }
       
        private string ComposeUrl()
        {
            // Company and service names go in unescaped, so company Main and service WHSItems give
            // "{base}/Company('Main')/WHSItems". The service name Company gives just
            // "{base}/Company", with no company segment.
            var url = ODataBaseURL + "/Company('" + CompanyName + "')" + "/" + ServiceName;
            if (ServiceName == "Company")
            {
                url = ODataBaseURL + "/Company";
            }

            var queryParams = new List<string>();

            // Filters are combined with AND only. There is no way to express OR here. Each is
            // written in this URL's OData version.
            Filters?.ForEach(fl => fl.ODataVersion = ODataVersion);
            var filterString = Filters == null ? null : string.Join(" and ", Filters.Select(fl => fl.UrlQueryString));
            if (!string.IsNullOrWhiteSpace(filterString))
            {
                AddParam(queryParams, "filter", filterString);
            }

            // Zero values are left out, so page 1 sends no $skip and a Top of 0 sends no $top.
            if (Skip > 0)
            {
                AddParam(queryParams, "skip", Skip);
            }

            if (Top > 0)
            {
                AddParam(queryParams, "top", Top);
            }

            if (queryParams.Count > 0)
            {
                var parameters = string.Join("&", queryParams);
                url = url + "?" + parameters;
            }

            // Tenant
            if (!string.IsNullOrWhiteSpace(Tenant))
            {
                // The tenant goes last and unescaped. Example: Skip 2000, Top 1000 and tenant t1
                // end in "?$skip=2000&$top=1000&tenant=t1".
                url += url.IndexOf("?") < 0 ? "?tenant=" + Tenant : "&tenant=" + Tenant;
            }

            return url;
        }

        private void AddParam(List<string> paramsList, string name, string value)
        {
            // An empty value gives a bare "$name". Any other value is percent-escaped, so spaces
            // and quotes in a filter are encoded.
            if (string.IsNullOrEmpty(value))
            {
                paramsList.Add("$" + name);
            }
            else
            {
                var valueEscaped = System.Uri.EscapeDataString(value);
                paramsList.Add("$" + name + "=" + valueEscaped);
            }
        }

        private void AddParam(List<string> paramsList, string name, int value)
        {
            AddParam(paramsList, name, value.ToString());
        }

    }
}
