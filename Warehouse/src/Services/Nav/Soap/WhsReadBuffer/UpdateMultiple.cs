/*
 * Defines the UpdateMultiple exchange for read-buffer records. A list goes out inside
 * WHSReadBuffer_List, and the server's updated records come back in the same list shape under
 * UpdateMultiple_Result.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    public class UpdateMultiple_Request
    {
        /// <summary>
        /// XmlArray with XmlArrayItem writes a single WHSReadBuffer_List element with one
        /// WHSReadBuffer child per record. For example, two records give two children.
        /// </summary>
        [XmlArray("WHSReadBuffer_List")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName="WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }

    public class UpdateMultiple_RequestBody
    {
        [XmlElement("UpdateMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public UpdateMultiple_Request Params { get; set; }

        /// <summary>
        /// Only the wrapper exists after construction. A null list leaves WHSReadBuffer_List out of
        /// the request.
        /// </summary>
        public UpdateMultiple_RequestBody() => Params = new UpdateMultiple_Request();
    }

    public class UpdateMultiple_Result
    {
        /// <summary>
        /// The reply reuses the request's element names, so the returned records deserialize back
        /// into WHSReadBuffer objects.
        /// </summary>
        [XmlArray("WHSReadBuffer_List")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName="WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }

    public class UpdateMultiple_ResultBody
    {
        [XmlElement("UpdateMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public UpdateMultiple_Result Result { get; set; }
    }
}
