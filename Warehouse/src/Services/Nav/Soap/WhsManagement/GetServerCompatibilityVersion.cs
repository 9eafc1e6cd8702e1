/*
 * Request and reply shapes for the WHSManagement GetServerCompatibilityVersion call. The request
 * is an empty element, and the reply carries one integer in return_value.
 */
using System;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class GetServerCompatibilityVersion_Request
    {
        
    }

    public class GetServerCompatibilityVersion_RequestBody
    {
        [XmlElement("GetServerCompatibilityVersion", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetServerCompatibilityVersion_Request Params { get; set; }

        /// <summary>
        /// Without this initialization Params would be null and the GetServerCompatibilityVersion
        /// element would be omitted.
        /// </summary>
        public GetServerCompatibilityVersion_RequestBody() => Params = new GetServerCompatibilityVersion_Request();
    }

    public class GetServerCompatibilityVersion_Result
    {
        /// <summary>
        /// return_value is parsed as an int. Non-numeric text makes XmlSerializer throw, while a
        /// missing element leaves Version at 0.
        /// </summary>
        [XmlElement("return_value")]
        public int Version { get; set; }
    }

    public class GetServerCompatibilityVersion_ResultBody
    {
        [XmlElement("GetServerCompatibilityVersion_Result", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public GetServerCompatibilityVersion_Result Result { get; set; }
    }
}
