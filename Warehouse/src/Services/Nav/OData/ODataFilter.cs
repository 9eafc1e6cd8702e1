/*
 * Turns one field comparison into an OData $filter expression. The value is formatted by its
 * runtime type and then placed after the operator for the chosen FilterType. ODataUrl joins
 * several filters and sets ODataVersion on each one before reading UrlQueryString.
 */
namespace Warehouse.Services.Nav.OData
{
    using System;
    using System.Globalization;
    public class ODataFilter
    {
        public string Field { get; set; }
        public object Value { get; set; }

        public ODataFilterType FilterType { get; set; }

        /// <summary>
        /// Defaults to 4, but ODataUrl overwrites it with its own version each time it composes a
        /// URL.
        /// </summary>
        public int ODataVersion { get; set; } = 4;

        public string UrlQueryString
        {
            get
            {
                string strValue;
                switch (Value)
                {
                    case string text:
                        // Example: Field "ItemNo" with Value "1000" and Equal gives "ItemNo eq
                        // '1000'".
                        strValue = "'" + EscapeFilterString(text) + "'";
                        break;
                    case int integer:
                        strValue = integer.ToString();
                        break;
                    case double doubleVal:
                        // Invariant culture keeps the decimal point, so 1.5 stays "1.5" even on
                        // devices whose culture writes "1,5".
                        strValue = doubleVal.ToString(CultureInfo.InvariantCulture);
                        break;
                    case decimal decimalVal:
                        strValue = decimalVal.ToString(CultureInfo.InvariantCulture);
                        break;
                    case bool boolVal:
                        // OData wants lowercase literals, which bool.ToString would not give,
                        // since it returns "True".
                        strValue = boolVal ? "true" : "false";
                        break;
                    default:
                        // Any other type, dates included, is quoted using its
                        // current-culture ToString. A null Value gives "''".
                        strValue = string.Format("'{0}'", Value);
                        break;
                }

                switch (FilterType)
                {
                    case ODataFilterType.Equal:
                        return Field + " eq " + strValue;

                    case ODataFilterType.NotEqual:
                        return Field + " ne " + strValue;

                    case ODataFilterType.Greater:
                        return Field + " gt " + strValue;

                    case ODataFilterType.GreaterOrEqual:
                        return Field + " ge " + strValue;

                    case ODataFilterType.Less:
                        return Field + " lt " + strValue;

                    case ODataFilterType.LessOrEqual:
                        return Field + " le " + strValue;

                    case ODataFilterType.Contains:
                        // For example, Field "Description" with "box" gives "contains(Description,
                        // 'box')". OData v3 has no contains(): there it is "substringof('box',
                        // Description)".
                        return ODataVersion < 4 ? "substringof(" + strValue + ", " + Field + ")" : "contains(" + Field + ", " + strValue + ")";

                    default:

                        // An unset or unknown FilterType yields an empty expression.
                        return "";
                }
            }
        }

        private string EscapeFilterString(string txt)
        {
            // Each apostrophe becomes "%27" instead of ending the quoted literal, so "O'Neil"
            // becomes "O%27Neil".
            return txt.Replace("'", "%27");
        }
    }
}
