/*
 * Maps the WHSManagement codeunit's ProcessReadBuffer call: the request names a document by type
 * and number plus an activity type, and the empty result type reads nothing from the reply.
 */
using System;
using System.Xml.Serialization;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;

namespace Warehouse.Services.Nav.Soap.WhsManagement {
    #region RequestBody

    public class ProcessReadBuffer_RequestBody {
        [XmlElement("ProcessReadBuffer", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public ProcessReadBuffer_Request Params { get; set; }

        public ProcessReadBuffer_RequestBody() {
            Params = new ProcessReadBuffer_Request();
        }
    }

    #endregion

    #region ResultBody

    public class ProcessReadBuffer_ResultBody {
        [XmlElement(
            "ProcessReadBuffer_Result",
            Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement"
        )]
        public ProcessReadBuffer_Result Result { get; set; }
    }

    #endregion

    #region Process Read Buffer Request

    /// <summary>
    /// Unlike ProcessBasicReadBuffer, this request has no subtype or location code and adds
    /// activityType. Its fields are written in the order type, no, activityType, with both ints
    /// sent as 0 when unset.
    /// </summary>
    public class ProcessReadBuffer_Request {
        /// <summary>
        /// Document Type
        /// </summary>
        [XmlElement("type")]
        public int Type { get; set; }

        /// <summary>
        /// Order Number
        /// </summary>
        [XmlElement("no")]
        public string No { get; set; }

        /// <summary>
        /// Activity
        /// </summary>
        [XmlElement("activityType")]
        public int ActivityType { get; set; }
    }

    #endregion

    #region Process Read Buffer Result

    public class ProcessReadBuffer_Result {
    }

    #endregion
}
