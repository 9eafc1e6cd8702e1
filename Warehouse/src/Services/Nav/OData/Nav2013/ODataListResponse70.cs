/*
 * Reads the older Nav2013 list shape, where rows sit under "d" and then "results", and converts it
 * into the common ODataListResponse.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Warehouse.Services.Nav.OData.Nav2013
{
    public class ODataListResponse70<T>
    {
        [JsonProperty("d")]
        public ODataResults70<T> Data { get; set; }

        public ODataListResponse<T> AsODataListResponse()
        {
            // Only the rows carry over. This shape has no next link, so the converted response has
            // none either.
            return new ODataListResponse<T>
            {
                PageData = this.Data.PageData
            };
        }
    }

    public class ODataResults70<T>
    {
        private List<T> _pageData;
        /// <summary>
        /// Never null on read: a missing "results" array gives an empty list.
        /// </summary>
        [JsonProperty("results")]
        public List<T> PageData { get => _pageData ?? (_pageData = new List<T>()); set => _pageData = value; }
    }
}
