/*
 * Request and reply shapes for deleting one questionnaire answer through the
 * whsquestionnaireanswer page. The request carries the record's Key, and the reply carries a
 * boolean.
 */
using System.Xml.Serialization;

using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class Delete_Request
    {
        /// <summary>
        /// Delete identifies the record by its Key text, not by the numeric ServerEntryNo that Read
        /// uses.
        /// </summary>
        [XmlElement("Key")]
        public string Key { get; set; }
    }

    public class Delete_RequestBody
    {
        [XmlElement("Delete", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Delete_Request Params { get; set; }

        public Delete_RequestBody() => Params = new Delete_Request();
    }

    public class Delete_Result
    {
        /// <summary>
        /// If the reply has no parsable boolean element, Deleted stays false.
        /// </summary>
        [XmlElement("Delete_Result")]
        public bool Deleted { get; set; }
    }

    public class Delete_ResultBody
    {
        [XmlElement("Delete_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Delete_Result Result { get; set; }
    }
}
