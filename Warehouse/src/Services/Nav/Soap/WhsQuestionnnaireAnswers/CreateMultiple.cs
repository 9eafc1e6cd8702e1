/*
 * Defines the CreateMultiple exchange for questionnaire answers. A list of answers goes out inside
 * WHSQuestionnaireAnswer_List, and the server's copies come back in the same list shape under
 * CreateMultiple_Result.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class CreateMultiple_Request
    {
        /// <summary>
        /// XmlArray with XmlArrayItem writes one WHSQuestionnaireAnswer_List element with one
        /// WHSQuestionnaireAnswer child per entry. For example, a list of two answers produces two
        /// children.
        /// </summary>
        [XmlArray("WHSQuestionnaireAnswer_List")]
        [XmlArrayItem(typeof(WHSQuestionnaireAnswer), ElementName="WHSQuestionnaireAnswer")]
        public List<WHSQuestionnaireAnswer> WHSQuestionnaireAnswerList { get; set; }
    }

    public class CreateMultiple_RequestBody
    {
        [XmlElement("CreateMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public CreateMultiple_Request Params { get; set; }

        /// <summary>
        /// The list inside Params stays null until it is assigned, and in that case XmlSerializer
        /// omits WHSQuestionnaireAnswer_List altogether.
        /// </summary>
        public CreateMultiple_RequestBody() => Params = new CreateMultiple_Request();
    }

    public class CreateMultiple_Result
    {
        /// <summary>
        /// The reply uses the same list element names as the request, so returned entries map back
        /// to WHSQuestionnaireAnswer objects.
        /// </summary>
        [XmlArray("WHSQuestionnaireAnswer_List")]
        [XmlArrayItem(typeof(WHSQuestionnaireAnswer), ElementName="WHSQuestionnaireAnswer")]
        public List<WHSQuestionnaireAnswer> WHSQuestionnaireAnswerList { get; set; }
    }

    public class CreateMultiple_ResultBody
    {
        [XmlElement("CreateMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public CreateMultiple_Result Result { get; set; }
    }
}
