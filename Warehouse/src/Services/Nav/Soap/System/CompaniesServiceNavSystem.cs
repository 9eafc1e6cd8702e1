/*
 * Serializes the system service's Companies call and reads its reply: the request body wraps an
 * empty Companies element, and the result lists each company name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Warehouse.Services.Nav.Soap.Base;

namespace Warehouse.Services.Nav.Soap.System {
    #region Companies_RequestBody

    public class Companies_RequestBody {
        [XmlElement("Companies", Namespace = "urn:microsoft-dynamics-schemas/nav/system/")]
        public Companies_Request CompaniesRequest { get; set; }

        /// <summary>
        /// Creating the empty request here makes the serializer write the Companies element; a null
        /// property would leave it out of the body.
        /// </summary>
        public Companies_RequestBody() {
            CompaniesRequest = new Companies_Request();
        }
    }

    #endregion

    #region Companies_ResultBody

    public class Companies_ResultBody {
        [XmlElement(
            "Companies_Result",
            Namespace = "urn:microsoft-dynamics-schemas/nav/system/"
        )]
        public Companies_Result Result { get; set; }
    }

    #endregion

    #region Companies_Request

    public class Companies_Request {
    }

    #endregion

    #region Companies_Result

    public class Companies_Result {
        [XmlElement("return_value")]
        public List<string> Companies { get; set; }
    }

    #endregion
}
