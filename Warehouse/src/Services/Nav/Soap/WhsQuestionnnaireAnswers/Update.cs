/*
 * Wraps one WHSQuestionnaireAnswer for the Update call of the whsquestionnaireanswer page. It
 * receives the updated record back under Update_Result.
 */
using System.Xml.Serialization;

using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class Update_Request
    {
        [XmlElement("WHSQuestionnaireAnswer")]
        public WHSQuestionnaireAnswer WHSQuestionnaireAnswer { get; set; }
    }

    public class Update_RequestBody
    {
        [XmlElement("Update", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Update_Request Params { get; set; }

        /// <summary>
        /// Params starts with a null answer, which the caller must fill before sending, or the
        /// Update element carries nothing.
        /// </summary>
        public Update_RequestBody() => Params = new Update_Request();
    }

    public class Update_Result
    {
        /// <summary>
        /// The returned answer should replace the one sent, because the server may change its
        /// values, including Key.
        /// </summary>
        [XmlElement("WHSQuestionnaireAnswer")]
        public WHSQuestionnaireAnswer WHSQuestionnaireAnswer { get; set; }
    }

    public class Update_ResultBody
    {
        [XmlElement("Update_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Update_Result Result { get; set; }
    }
}
