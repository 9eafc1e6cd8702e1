/*
 * Holds a questionnaire header, keyed by its code alone, with a sort position and a line count.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.Questionnaires
{
    public class WHSQuestionnaireHeader : ISyncNavModel
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public int Sorting { get; set; }
        public int LineCount { get; set; }
        
        public string GetSingleNavId()
        {
            return Code;
        }
    }
}
