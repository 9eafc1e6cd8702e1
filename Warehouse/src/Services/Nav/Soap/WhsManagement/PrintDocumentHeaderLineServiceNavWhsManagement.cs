/*
 * Maps the WHSManagement codeunit's PrintDocumentLine call. The request body wraps a
 * PrintDocumentLine element carrying the document's type, subtype, activity type, number, line
 * number, an option string and a quantity. PrintDocumentLine_Result has no fields, so its reply
 * yields no data.
 */
using System.Xml.Serialization;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;

namespace Warehouse.Services.Nav.Soap.WhsManagement {
    #region PrintDocumentLine_RequestBody

    public class PrintDocumentLine_RequestBody {
        /// <summary>
        /// The codeunit namespace is mixed-case WHSManagement, unlike the lower-case page
        /// namespaces, and it must match exactly.
        /// </summary>
        [XmlElement("PrintDocumentLine", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public PrintDocumentLine_Request Params { get; set; }

        public PrintDocumentLine_RequestBody() {
            Params = new PrintDocumentLine_Request();
        }
    }

    #endregion

    #region PrintDocumentHeader_ResultBody

    public class PrintDocumentHeader_ResultBody {
        [XmlElement(
            "PrintDocumentHeader_Result",
            Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement"
        )]
        public PrintDocumentHeader_Result Result { get; set; }
    }

    #endregion

    #region PrintDocumentLine_ResultBody

    public class PrintDocumentLine_ResultBody {
        [XmlElement(
            "PrintDocumentLine_Result",
            Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement"
        )]
        public PrintDocumentLine_Result Result { get; set; }
    }

    #endregion

    #region PrintDocumentLine_Request

    /// <summary>
    /// Element names are lower camel case and written in declaration order; every int field is
    /// always sent, as 0 when unset, while a null string such as selectedOption is omitted.
    /// </summary>
    public class PrintDocumentLine_Request {
        [XmlElement("docType")]
        public int DocType { get; set; }

        [XmlElement("subtype")]
        public int Subtype { get; set; }

        [XmlElement("activityType")]
        public int ActivityType { get; set; }

        [XmlElement("no")]
        public string No { get; set; }

        [XmlElement("lineNo")]
        public int LineNo { get; set; }

        [XmlElement("selectedOption")]
        public string SelectedOption { get; set; }

        [XmlElement("quantity")]
        public int Quantity { get; set; }
    }

    #endregion

    #region PrintDocumentLine_Result

    public class PrintDocumentLine_Result {
    }

    #endregion
}
