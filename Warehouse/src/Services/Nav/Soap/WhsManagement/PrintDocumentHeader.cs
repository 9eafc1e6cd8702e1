/*
 * Request shape for the WHSManagement PrintDocumentHeader call. Document type, subtype, activity
 * type and number identify the document, and selectedOption and quantity travel alongside. The
 * result type has no members.
 */
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class PrintDocumentHeader_Request
    {
        [XmlElement("docType")]
        public int DocType { get; set; }

        [XmlElement("subtype")]
        public int Subtype { get; set; }

        [XmlElement("activityType")]
        public int ActivityType { get; set; }

        [XmlElement("no")]
        public string No { get; set; }

        /// <summary>
        /// selectedOption is sent as free text, so nothing here checks it against any list of
        /// choices.
        /// </summary>
        [XmlElement("selectedOption")]
        public string SelectedOption { get; set; }

        /// <summary>
        /// quantity is an int, so an unset value goes out as 0.
        /// </summary>
        [XmlElement("quantity")]
        public int Quantity { get; set; }
    }

    public class PrintDocumentHeader_RequestBody
    {
        [XmlElement("PrintDocumentHeader", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public PrintDocumentHeader_Request Params { get; set; }

        /// <summary>
        /// Params is initialized so the PrintDocumentHeader element is always present in the
        /// request.
        /// </summary>
        public PrintDocumentHeader_RequestBody() => Params = new PrintDocumentHeader_Request();
    }

    public class PrintDocumentHeader_Result
    {

    }
}
