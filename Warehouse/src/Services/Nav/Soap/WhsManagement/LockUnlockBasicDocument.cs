/*
 * Maps the arguments and reply of the WHSManagement LockUnlockBasicDocument call. The request
 * names a document by type, subtype, number and location and adds a lockUnlock flag. The result
 * type has no members, so the reply carries no data back to the caller.
 */
using System;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsManagement
{
    public class LockUnlockBasicDocument_Request
    {
        /// <summary>
        /// Type and Subtype are plain ints with no range check, so any value reaches the server as
        /// written.
        /// </summary>
        [XmlElement("type")]
        public int Type { get; set; }

        [XmlElement("subtype")]
        public int Subtype { get; set; }

        [XmlElement("documentNo")]
        public string DocumentNo { get; set; }

        [XmlElement("locationCode")]
        public string LocationCode { get; set; }

        /// <summary>
        /// lockUnlock is an int, not a bool, so the caller must pass whatever numeric value the
        /// server expects.
        /// </summary>
        [XmlElement("lockUnlock")]
        public int LockUnlock { get; set; }
    }

    public class LockUnlockBasicDocument_RequestBody
    {
        [XmlElement("LockUnlockBasicDocument", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public LockUnlockBasicDocument_Request Params { get; set; }

        /// <summary>
        /// Params starts with default values: 0 for the ints and null for the strings, and
        /// XmlSerializer omits null strings.
        /// </summary>
        public LockUnlockBasicDocument_RequestBody() => Params = new LockUnlockBasicDocument_Request();
    }

    public class LockUnlockBasicDocument_Result
    {
        
    }

    public class LockUnlockBasicDocument_ResultBody
    {
        [XmlElement("LockUnlockBasicDocument_Result", Namespace = "urn:microsoft-dynamics-schemas/codeunit/WHSManagement")]
        public LockUnlockBasicDocument_Result Result { get; set; }
    }
}
