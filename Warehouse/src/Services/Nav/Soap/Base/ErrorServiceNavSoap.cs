/*
 * Maps a SOAP 1.1 fault body: Fault is read in the envelope namespace, while faultstring is
 * unqualified, so its text binds only when it has no namespace.
 */
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.Base {
    #region Body

    public class ErrorBody {
        [XmlElement("Fault", Namespace = "http://schemas.xmlsoap.org/soap/envelope/")]
        public ErrorMessage Fault { get; set; }
    }

    #endregion

    #region ErrorMessage

    public class ErrorMessage {
        [XmlElement(
            "faultstring",
            Form = XmlSchemaForm.Unqualified
        )]
        public string FaultString { get; set; }
    }

    #endregion
}
