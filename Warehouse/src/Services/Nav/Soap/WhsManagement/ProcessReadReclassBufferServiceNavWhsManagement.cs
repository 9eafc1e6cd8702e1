/*
 * Maps the WHSManagement codeunit's ProcessReadReclassBuffer call, whose only input is a location
 * code and whose result element carries no fields.
 */
using System.Xml.Serialization;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;

namespace Warehouse.Services.Nav.Soap.WhsManagement {
    #region RequestBody

    public class ProcessReadReclassBuffer_RequestBody {
        [XmlElement("ProcessReadReclassBuffer", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public ProcessReadReclassBuffer_Request Params { get; set; }

        /// <summary>
        /// The request object is created here so the ProcessReadReclassBuffer element is sent even
        /// if LocationCode is never set.
        /// </summary>
        public ProcessReadReclassBuffer_RequestBody() {
            Params = new ProcessReadReclassBuffer_Request();
        }
    }

    #endregion

    #region ResultBody

    public class ProcessReadReclassBuffer_ResultBody {
        [XmlElement(
            "ProcessReadReclassBuffer_Result",
            Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement"
        )]
        public ProcessReadReclassBuffer_Result Result { get; set; }
    }

    #endregion

    #region Process Read ReclassBuffer Request

    public class ProcessReadReclassBuffer_Request {
        /// <summary>
        /// A null LocationCode is omitted, which leaves an empty ProcessReadReclassBuffer element.
        /// </summary>
        [XmlElement("locationCode")]
        public string LocationCode { get; set; }
    }

    #endregion

    #region Process Read ReclassBuffer Result

    public class ProcessReadReclassBuffer_Result {
    }

    #endregion
}
