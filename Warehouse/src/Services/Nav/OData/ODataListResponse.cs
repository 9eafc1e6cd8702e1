/*
 * One page of rows from an OData list, plus what is needed to ask for the next page: the server's
 * nextLink or a URL built by NavODataService.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Warehouse.Services.Nav.OData
{
    public class ODataListResponse<T>
    {
        private List<T> _pageData;

        /// <summary>
        /// Never null on read: a missing "value" array gives an empty list.
        /// </summary>
        [JsonProperty("value")]
        public List<T> PageData { get => _pageData ?? (_pageData = new List<T>()); set => _pageData = value; }

        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }

        public ODataUrl NextUrl { get; set; }

        public bool HasNextPage => NextLink != null || NextUrl != null;
    }
}
