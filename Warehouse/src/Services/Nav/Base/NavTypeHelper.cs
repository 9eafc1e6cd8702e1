/*
 * Converts date and time text from the server into nullable DateTimeOffset values. ParseNavDate
 * returns null for the empty markers, may drop a midnight time part, then parses the text and
 * labels the result UTC. CombineNavDateTime joins separate date and time fields into one ISO-style
 * string and passes it to ParseNavDate. GetDatePart and GetTimePart split the text at its first
 * "T".
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Warehouse.Models;

namespace Warehouse.Services.Nav.Base
{
    public static class NavTypeHelper
    {
        public static DateTimeOffset? ParseNavDate(string dateTimeTxt)
        {
            if (IsEmptyDateTime(dateTimeTxt))
            {
                return null;
            }

            // Unless the server is Online or NavVersion is BC, a value with an empty "00:00:00"
            // time keeps only the text before its T. A null from GetTimePart also counts as empty.
            if (!(
                AppSettings.ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online
                || AppSettings.ConnectionSettings.NavVersion == NavVersionId.BC))
            {
                dateTimeTxt = IsEmptyDateTime(GetTimePart(dateTimeTxt)) ? GetDatePart(dateTimeTxt) : dateTimeTxt;
            }
            DateTime navDate;
            bool valid;
            // Text with a T is parsed with RoundtripKind so that a trailing Z or offset is read.
            // Other text is parsed with the current culture's defaults. Text that cannot be parsed
            // yields null.
            if (dateTimeTxt.Contains("T"))
            {
                valid = DateTime.TryParse(dateTimeTxt, null, DateTimeStyles.RoundtripKind, out navDate);
            }
            else
            {
                valid = DateTime.TryParse(dateTimeTxt, out navDate);
            }

            if (!valid)
            {
                return null;
            }
            // SpecifyKind only relabels the kind without shifting the clock value, so the
            // DateTimeOffset gets a zero offset.
            return DateTime.SpecifyKind(navDate, DateTimeKind.Utc);
        }

        public static DateTimeOffset? CombineNavDateTime(
            string dateTxt, string timeTxt)
        {
            // Either part being empty or a marker yields null. Otherwise the date before T and the
            // hh:mm:ss after T are joined: "x" with "…T08:30:00" becomes "xT08:30:00Z".
            if (IsEmptyDateTime(dateTxt) || IsEmptyDateTime(timeTxt))
            {
                return null;
            }
            timeTxt = GetTimePart(timeTxt);
            dateTxt = GetDatePart(dateTxt);
            return ParseNavDate(dateTxt + "T" + timeTxt + "Z");
        }

        public static bool IsEmptyDateTime(string dateTimeTxt)
        {
            return dateTimeTxt == "0001-01-01" || dateTimeTxt == "00:00:00" 
                || dateTimeTxt == "0001-01-01T00:00:00Z" || string.IsNullOrWhiteSpace(dateTimeTxt);
        }

        /// <summary>
        /// When a T appears after position 0, only the 8 characters after it (hh:mm:ss) are kept,
        /// so fractions and zones are dropped. Fewer than 8 characters after the T make Substring
        /// throw. The regex is unanchored, and text with no hh:mm:ss anywhere returns null.
        /// </summary>
        public static string GetTimePart(string timeTxt)
        {
            var pos = timeTxt.IndexOf("T", StringComparison.InvariantCultureIgnoreCase);
            if (pos > 0)
            {
                timeTxt = timeTxt.Substring(pos+1, 8);
            }
            var pattern = @"(\d\d):(\d\d):(\d\d)\.*(\d*)";
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            var match = regex.Match(timeTxt);
            return match.Success ? timeTxt : null;
        }

        /// <summary>
        /// Text with no T, or with a T only at position 0, is returned unchanged.
        /// </summary>
        public static string GetDatePart(string dateTxt)
        {
            var pos = dateTxt.IndexOf("T", StringComparison.InvariantCultureIgnoreCase);
            if (pos > 0)
            {
                dateTxt = dateTxt.Substring(0, pos);
            }

            return dateTxt;
        }
    }
}
