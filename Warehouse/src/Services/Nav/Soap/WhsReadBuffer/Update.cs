/*
 * Wraps one WHSReadBuffer record for the Update call of the whsreadbuffer page. It reads back the
 * server's copy of that record under Update_Result.
 */
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    public class Update_Request
    {
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    public class Update_RequestBody
    {
        [XmlElement("Update", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Update_Request Params { get; set; }

        /// <summary>
        /// Params is created, but its record stays null, so the caller must assign WHSReadBuffer
        /// before the request is sent.
        /// </summary>
        public Update_RequestBody() => Params = new Update_Request();
    }

    public class Update_Result
    {
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    public class Update_ResultBody
    {
        [XmlElement("Update_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Update_Result Result { get; set; }
    }
}
