/*
 * Defines the XML shapes for the WHSManagement GetAvailableFeatures call. The request is an empty
 * element wrapped in a body, and the reply's single return_value is kept as unparsed text.
 */
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class GetAvailableFeatures_Request
    {
        
    }

    public class GetAvailableFeatures_RequestBody
    {
        [XmlElement("GetAvailableFeatures", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetAvailableFeatures_Request Params { get; set; }

        /// <summary>
        /// Params is created here because a null Params would make XmlSerializer leave the
        /// GetAvailableFeatures element out of the request.
        /// </summary>
        public GetAvailableFeatures_RequestBody() => Params = new GetAvailableFeatures_Request();
    }

    public class GetAvailableFeatures_Result
    {
        /// <summary>
        /// return_value is read as a plain string, and nothing in this class parses it.
        /// </summary>
        [XmlElement("return_value")]
        public string JsonTxt { get; set; }
    }

    public class GetAvailableFeatures_ResultBody
    {
        [XmlElement("GetAvailableFeatures_Result", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetAvailableFeatures_Result Result { get; set; }
    }
}
