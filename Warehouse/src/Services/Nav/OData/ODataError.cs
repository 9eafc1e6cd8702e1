/*
 * Shape of an OData JSON error body. Here the message is an object with a language and a text, and
 * extra details sit under "innererror". The remaining property names bind through Newtonsoft's
 * case-insensitive name matching.
 */
using Newtonsoft.Json;

namespace Warehouse.Services.Nav.OData
{
    public class ODataError
    {
        public ODataErrorDetails Error { get; set; }
    }

    public class ODataErrorDetails
    {
        public string Code { get; set; }
        public ODataErrorMessage Message { get; set; }
        [JsonProperty("innererror")]
        public ODataInnerErrorMessage InnerError { get; set; }
    }

    public class ODataErrorMessage
    {
        public string Lang { get; set; }
        public string Value { get; set; }
    }
    public class ODataInnerErrorMessage
    {
        public string Message { get; set; }
        public string Type { get; set; }
    }
}
