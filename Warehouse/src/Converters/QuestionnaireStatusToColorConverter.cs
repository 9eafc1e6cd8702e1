using System;
using System.Globalization;
using Warehouse.Models.Questionnaires;
using Xamarin.Forms;

namespace Warehouse.Converters
{
    /// <summary>
    /// Text colour of a document or line by its questionnaire: the warning colour while required
    /// answers are pending (on it or on its lines), the default text colour otherwise.
    /// </summary>
    public class QuestionnaireStatusToColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pending = value is QuestionnaireStatus status
                          && (status == QuestionnaireStatus.RequiredPending || status == QuestionnaireStatus.RelatedRequiredPending);
            var key = pending ? "WarningQuantityLabelColor" : "DefaultTextColor";

            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out object color)
                ? color
                : Color.Default;
        }
    }
}
