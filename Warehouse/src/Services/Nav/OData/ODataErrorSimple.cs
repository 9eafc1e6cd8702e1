/*
 * Shape of an OData error body whose message is a plain string rather than an object with a
 * language and a text.
 */
namespace Warehouse.Services.Nav.OData
{
    public class ODataErrorSimple
    {
        public ODataErrorDetailsSimple Error { get; set; }

    }

    public class ODataErrorDetailsSimple
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }
}
