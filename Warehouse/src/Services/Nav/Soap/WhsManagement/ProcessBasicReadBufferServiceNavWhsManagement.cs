/*
 * Maps the WHSManagement codeunit's ProcessBasicReadBuffer call, which sends a document's type,
 * subtype, number and location code and expects a reply whose result element carries no fields.
 */
using System;
using System.Xml.Serialization;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;

namespace Warehouse.Services.Nav.Soap.WhsManagement {
    #region RequestBody

    public class ProcessBasicReadBuffer_RequestBody {
        [XmlElement("ProcessBasicReadBuffer", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public ProcessBasicReadBuffer_Request Params { get; set; }

        /// <summary>
        /// Creating the request here means the ProcessBasicReadBuffer element is always written;
        /// the caller fills its four fields.
        /// </summary>
        public ProcessBasicReadBuffer_RequestBody() {
            Params = new ProcessBasicReadBuffer_Request();
        }
    }

    #endregion

    #region ResultBody

    public class ProcessBasicReadBuffer_ResultBody {
        [XmlElement(
            "ProcessBasicReadBuffer_Result",
            Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement"
        )]
        public ProcessBasicReadBuffer_Result Result { get; set; }
    }

    #endregion

    #region Process Basic Read Buffer Request

    /// <summary>
    /// type and subtype are always written as numbers, 0 when unset, whereas a null no or
    /// locationCode is left out.
    /// </summary>
    public class ProcessBasicReadBuffer_Request {
        [XmlElement("type")]
        public int Type { get; set; }

        [XmlElement("subtype")]
        public int Subtype { get; set; }

        [XmlElement("no")]
        public string No { get; set; }

        [XmlElement("locationCode")]
        public string LocationCode { get; set; }
    }

    #endregion

    #region Process Basic Read Buffer Result

    public class ProcessBasicReadBuffer_Result {
    }

    #endregion
}
