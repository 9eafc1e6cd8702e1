/*
 * Shapes a filtered read of many questionnaire answers. The request carries filters, a bookmark
 * key and a set size, and the reply is the list of matching answers. Filters use NavFilter from
 * the shared Soap.Base namespace, unlike the other answer files, which use Nav.Base.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Warehouse.Services.Nav.Soap.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class ReadMultiple_Request
    {
        /// <summary>
        /// XmlElement on a list writes one filter element per NavFilter with no wrapping element.
        /// For example, two filters produce two sibling filter elements, and a null list sends
        /// none.
        /// </summary>
        [XmlElement("filter")]
        public List<NavFilter> Filters { get; set; }

        /// <summary>
        /// A null bookmarkKey is omitted from the request, since XmlSerializer skips null strings.
        /// </summary>
        [XmlElement("bookmarkKey")]
        public string BookmarkKey { get; set; }

        [XmlElement("setSize")]
        public int SetSize { get; set; }
    }

    public class ReadMultiple_RequestBody
    {
        [XmlElement("ReadMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public ReadMultiple_Request Params { get; set; }

        public ReadMultiple_RequestBody() => Params = new ReadMultiple_Request();
    }

    public class ReadMultiple_Result
    {
        /// <summary>
        /// The array element is named ReadMultiple_Result, and each item inside it is read from a
        /// WHSQuestionnaireAnswer element.
        /// </summary>
        [XmlArray("ReadMultiple_Result")]
        [XmlArrayItem(typeof(WHSQuestionnaireAnswer), ElementName="WHSQuestionnaireAnswer")]
        public List<WHSQuestionnaireAnswer> WHSQuestionnaireAnswerList { get; set; }
    }

    public class ReadMultiple_ResultBody
    {
        [XmlElement("ReadMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public ReadMultiple_Result Result { get; set; }
    }
}
