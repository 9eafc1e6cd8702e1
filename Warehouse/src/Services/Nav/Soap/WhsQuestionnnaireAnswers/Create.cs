/*
 * Wraps one WHSQuestionnaireAnswer for the Create call of the whsquestionnaireanswer page. It
 * reads back the answer record the server returns inside Create_Result.
 */
using System.Xml.Serialization;

using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class Create_Request
    {
        [XmlElement("WHSQuestionnaireAnswer")]
        public WHSQuestionnaireAnswer WHSQuestionnaireAnswer { get; set; }
    }

    public class Create_RequestBody
    {
        [XmlElement("Create", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Create_Request Params { get; set; }

        /// <summary>
        /// Params is created, but its WHSQuestionnaireAnswer stays null. The caller must set it, or
        /// the Create element goes out with no answer inside.
        /// </summary>
        public Create_RequestBody() => Params = new Create_Request();
    }

    public class Create_Result
    {
        /// <summary>
        /// The reply's answer may differ from the one sent, because the server fills in values such
        /// as Key and ServerEntryNo.
        /// </summary>
        [XmlElement("WHSQuestionnaireAnswer")]
        public WHSQuestionnaireAnswer WHSQuestionnaireAnswer { get; set; }
    }

    public class Create_ResultBody
    {
        [XmlElement("Create_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Create_Result Result { get; set; }
    }
}
