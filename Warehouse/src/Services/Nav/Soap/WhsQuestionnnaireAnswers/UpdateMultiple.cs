/*
 * Defines the UpdateMultiple exchange for questionnaire answers. A list is sent inside
 * WHSQuestionnaireAnswer_List, and the server's updated copies come back in the same list shape
 * under UpdateMultiple_Result.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class UpdateMultiple_Request
    {
        /// <summary>
        /// XmlArray with XmlArrayItem produces a single WHSQuestionnaireAnswer_List element holding
        /// one WHSQuestionnaireAnswer per entry. An empty list gives an empty wrapper, and a null
        /// list gives no wrapper at all.
        /// </summary>
        [XmlArray("WHSQuestionnaireAnswer_List")]
        [XmlArrayItem(typeof(WHSQuestionnaireAnswer), ElementName="WHSQuestionnaireAnswer")]
        public List<WHSQuestionnaireAnswer> WHSQuestionnaireAnswerList { get; set; }
    }

    public class UpdateMultiple_RequestBody
    {
        [XmlElement("UpdateMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public UpdateMultiple_Request Params { get; set; }

        /// <summary>
        /// Only the Params wrapper is created here, so the list itself must be assigned before the
        /// body is serialized.
        /// </summary>
        public UpdateMultiple_RequestBody() => Params = new UpdateMultiple_Request();
    }

    public class UpdateMultiple_Result
    {
        /// <summary>
        /// The reply reuses the request's list element names, so the updated records deserialize
        /// into the same type.
        /// </summary>
        [XmlArray("WHSQuestionnaireAnswer_List")]
        [XmlArrayItem(typeof(WHSQuestionnaireAnswer), ElementName="WHSQuestionnaireAnswer")]
        public List<WHSQuestionnaireAnswer> WHSQuestionnaireAnswerList { get; set; }
    }

    public class UpdateMultiple_ResultBody
    {
        [XmlElement("UpdateMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public UpdateMultiple_Result Result { get; set; }
    }
}
