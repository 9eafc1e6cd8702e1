/*
 * Generic SOAP 1.1 envelope with a single Body element. It is used both to write requests and to
 * read responses into a typed body.
 */
using System.Xml.Serialization;


namespace Warehouse.Services.Nav.Soap.Base
{
    [XmlRoot("Envelope", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
    public class SoapEnvelope<T>
    {
        [XmlElement("Body", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public T Body { get; set; }
    }
}
