/*
 * Request and reply shapes for the WHSManagement GetOptionLabels call. The call takes no arguments
 * and returns all its labels as one text value in return_value.
 */
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class GetOptionLabels_Request
    {
    }

    public class GetOptionLabels_RequestBody
    {
        [XmlElement("GetOptionLabels", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetOptionLabels_Request Params { get; set; }

        /// <summary>
        /// Params is set so the empty GetOptionLabels element is still written, because
        /// XmlSerializer omits a null element property.
        /// </summary>
        public GetOptionLabels_RequestBody() => Params = new GetOptionLabels_Request();
    }

    public class GetOptionLabels_Result
    {
        [XmlElement("return_value")]
        public string OptionLabels { get; set; }
    }

    public class GetOptionLabels_ResultBody
    {
        [XmlElement("GetOptionLabels_Result", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetOptionLabels_Result Result { get; set; }
    }
}
