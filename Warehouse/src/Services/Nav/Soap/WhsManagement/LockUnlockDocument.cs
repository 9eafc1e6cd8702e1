/*
 * Shapes the WHSManagement LockUnlockDocument call. Unlike the basic variant, it identifies the
 * document by type, number and activity type, with no subtype or location. It also sends a
 * lockUnlock flag and gets back a result with no members.
 */
using System;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class LockUnlockDocument_Request
    {
        [XmlElement("type")]
        public int Type { get; set; }

        [XmlElement("documentNo")]
        public string DocumentNo { get; set; }

        /// <summary>
        /// activityType takes the place of the subtype and location that LockUnlockBasicDocument
        /// sends.
        /// </summary>
        [XmlElement("activityType")]
        public int ActivityType { get; set; }

        [XmlElement("lockUnlock")]
        public int LockUnlock { get; set; }
    }

    public class LockUnlockDocument_RequestBody
    {
        [XmlElement("LockUnlockDocument", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public LockUnlockDocument_Request Params { get; set; }

        /// <summary>
        /// Params is created up front so that an empty body still serializes a LockUnlockDocument
        /// element.
        /// </summary>
        public LockUnlockDocument_RequestBody() => Params = new LockUnlockDocument_Request();
    }

    public class LockUnlockDocument_Result
    {
        
    }

    public class LockUnlockDocument_ResultBody
    {
        [XmlElement("LockUnlockDocument_Result", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public LockUnlockDocument_Result Result { get; set; }
    }
}
