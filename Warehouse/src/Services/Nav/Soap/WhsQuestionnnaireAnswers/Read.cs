/*
 * Shapes the Read call of the whsquestionnaireanswer page. One entry number goes out, and the
 * matching answer record comes back under Read_Result.
 */
using System.Xml.Serialization;

using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers
{
    public class Read_Request
    {
        /// <summary>
        /// This property has no XmlElement attribute, so the element takes the property name
        /// ServerEntryNo. An unset value is sent as 0.
        /// </summary>
        public int ServerEntryNo { get; set; }
    }

    public class Read_RequestBody
    {
        [XmlElement("Read", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Read_Request Params { get; set; }

        /// <summary>
        /// Params is created here so that only ServerEntryNo needs setting before the body is sent.
        /// </summary>
        public Read_RequestBody() => Params = new Read_Request();
    }

    public class Read_Result
    {
        [XmlElement("WHSQuestionnaireAnswer")]
        public WHSQuestionnaireAnswer WHSQuestionnaireAnswer { get; set; }
    }

    public class Read_ResultBody
    {
        [XmlElement("Read_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsquestionnaireanswer")]
        public Read_Result Result { get; set; }
    }
}
