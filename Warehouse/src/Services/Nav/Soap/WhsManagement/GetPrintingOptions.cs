/*
 * Defines how the WHSManagement GetPrintingOptions call is serialized. The request is an empty
 * element inside a body, and the reply hands back return_value as a single raw string.
 */
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class GetPrintingOptions_Request
    {
        
    }

    public class GetPrintingOptions_RequestBody
    {
        [XmlElement("GetPrintingOptions", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetPrintingOptions_Request Params { get; set; }

        /// <summary>
        /// Creating Params here means a new body always writes the GetPrintingOptions element even
        /// though it has no children.
        /// </summary>
        public GetPrintingOptions_RequestBody() => Params = new GetPrintingOptions_Request();
    }

    public class GetPrintingOptions_Result
    {
        [XmlElement("return_value")]
        public string JsonTxt { get; set; }
    }

    public class GetPrintingOptions_ResultBody
    {
        [XmlElement("GetPrintingOptions_Result", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetPrintingOptions_Result Result { get; set; }
    }
}
