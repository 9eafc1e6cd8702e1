using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Warehouse.Controls.BarcodeScanner
{
    /// <summary>
    /// One scanned barcode. GS1 data is split into its application identifiers through
    /// Gs1Identifier: 01/02 give the item no (GTIN), 10 the lot no, 21 the serial no, 17 the
    /// expiration date, 30 and 37 the counts, 310y/320y the net weight in kg/lb; the other listed
    /// identifiers are read and skipped. Any other text, or GS1 data with a wrong or short field,
    /// is plain and only sets Value.
    /// </summary>
    public class Barcode
    {
        /// <summary>
        /// FNC1 as scanners send it: it ends a variable-length field, and in first position it
        /// marks the text as GS1.
        /// </summary>
        private const char GroupSeparator = (char)29;

        /// <summary>
        /// Symbology identifiers of GS1-128, GS1 DataMatrix, GS1 QR Code and GS1 DataBar.
        /// </summary>
        private static readonly string[] Gs1SymbologyIdentifiers = { "]C1", "]d2", "]Q3", "]e0" };

        public Barcode(string value) : this(value, null)
        {
        }

        public Barcode(string value, string type)
        {
            Value = value;
            Type = type;
            IncludesEncodedData = TryParseGs1(value);
        }

        public string Value { get; set; }
        public string Type { get; set; }
        public string ItemNo { get; set; } = "";
        public string VariantCode { get; set; } = "";
        public string Description { get; set; } = "";
        public string LotNo { get; set; } = "";
        public string SerialNo { get; set; } = "";
        /// <summary>
        /// "" until the barcode is resolved, so an unresolved scan adds one unit.
        /// </summary>
        public string UnitOfMeasureCode { get; set; } = "";
        public DateTimeOffset? ExpirationDate { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// 0 until the barcode is resolved, so a follow-up scan takes the previous scan's factor.
        /// </summary>
        public decimal QtyPerUnitOfMeasure { get; set; }
        public decimal ItemCount { get; set; }
        public decimal VariableItemCount { get; set; }
        public decimal WeightKg { get; set; }
        public decimal WeightPounds { get; set; }
        public bool IsContainer { get; set; }
        public bool TrackingPending { get; set; }

        public bool HasLotOrSerialNo => !string.IsNullOrEmpty(LotNo) || !string.IsNullOrEmpty(SerialNo);
        /// <summary>
        /// True when the text was read as GS1 data.
        /// </summary>
        public bool IncludesEncodedData { get; }
        /// <summary>
        /// A GS1 label without a GTIN, e.g. a lot label that belongs to the previous scan.
        /// </summary>
        public bool MissingItemNo => IncludesEncodedData && string.IsNullOrEmpty(ItemNo);

        /// <summary>
        /// Text without a symbology identifier or group separator counts as GS1 only when it
        /// starts with a GTIN, so a plain code such as item "1000" is not read as lot "00". The
        /// fields are set only after the whole text has been read without a fault.
        /// </summary>
        private bool TryParseGs1(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            var symbologyIdentifier = Gs1SymbologyIdentifiers.FirstOrDefault(id => text.StartsWith(id, StringComparison.Ordinal));
            var marked = symbologyIdentifier != null || text.IndexOf(GroupSeparator) >= 0;
            text = text.Substring(symbologyIdentifier?.Length ?? 0).TrimStart(GroupSeparator);
            if (!marked && !text.StartsWith("01", StringComparison.Ordinal) && !text.StartsWith("02", StringComparison.Ordinal))
                return false;

            var setters = new List<Action>();
            var pos = 0;
            while (pos < text.Length)
            {
                var identifier = Gs1Identifier.GetFirstIdentifier(text.Substring(pos));
                if (identifier == null)
                    return false;

                var ai = text.Substring(pos, identifier.Code.Length);
                pos += ai.Length;
                // A variable-length field runs to the next group separator or the end of the text.
                var end = identifier.VariableLength ? text.IndexOf(GroupSeparator, pos) : pos + identifier.Length;
                if (end < 0)
                    end = text.Length;
                if (end == pos || end > text.Length || end - pos > identifier.Length)
                    return false;

                var data = text.Substring(pos, end - pos);
                if (data.IndexOf(GroupSeparator) >= 0)
                    return false;
                pos = end < text.Length && text[end] == GroupSeparator ? end + 1 : end;

                var setter = GetSetter(ai, data);
                if (setter == null)
                    return false;
                setters.Add(setter);
            }

            setters.ForEach(set => set());
            return setters.Count > 0;
        }

        /// <summary>
        /// Returns what the field sets, or null when its data is wrong.
        /// </summary>
        private Action GetSetter(string ai, string data)
        {
            switch (ai)
            {
                case "01":
                case "02":
                    if (!IsGtin(data))
                        return null;
                    var itemNo = AppSettings.IgnoreLeadingZeros ? data.TrimStart('0') : data;
                    return () => ItemNo = itemNo;
                case "10":
                    return () => LotNo = data;
                case "21":
                    return () => SerialNo = data;
                case "17":
                    if (!TryParseDate(data, out var expirationDate))
                        return null;
                    return () => ExpirationDate = expirationDate;
                case "30":
                    if (!IsNumeric(data))
                        return null;
                    return () => VariableItemCount = decimal.Parse(data, CultureInfo.InvariantCulture);
                case "37":
                    if (!IsNumeric(data))
                        return null;
                    return () => ItemCount = decimal.Parse(data, CultureInfo.InvariantCulture);
            }

            if (ai.StartsWith("310", StringComparison.Ordinal) || ai.StartsWith("320", StringComparison.Ordinal))
            {
                if (!IsNumeric(data))
                    return null;
                // The identifier's last digit is the number of decimals: 3102 with 001250 is 12.50.
                var weight = decimal.Parse(data, CultureInfo.InvariantCulture) / (decimal)Math.Pow(10, ai[3] - '0');
                if (ai[1] == '1')
                    return () => WeightKg = weight;
                return () => WeightPounds = weight;
            }

            return () => { };
        }

        private static bool IsNumeric(string data) => data.All(c => c >= '0' && c <= '9');

        /// <summary>
        /// 14 digits whose last one is the GS1 check digit of the first 13.
        /// </summary>
        private static bool IsGtin(string data)
        {
            if (data.Length != 14 || !IsNumeric(data))
                return false;

            var sum = 0;
            for (int i = 0; i < 13; i++)
                sum += (data[i] - '0') * (i % 2 == 0 ? 3 : 1);
            return (10 - sum % 10) % 10 == data[13] - '0';
        }

        /// <summary>
        /// yyMMdd in this century; day 00 stands for the last day of the month.
        /// </summary>
        private static bool TryParseDate(string data, out DateTimeOffset date)
        {
            date = default;
            if (!IsNumeric(data))
                return false;

            var year = 2000 + int.Parse(data.Substring(0, 2));
            var month = int.Parse(data.Substring(2, 2));
            var day = int.Parse(data.Substring(4, 2));
            if (month < 1 || month > 12)
                return false;
            if (day == 0)
                day = DateTime.DaysInMonth(year, month);
            if (day > DateTime.DaysInMonth(year, month))
                return false;

            date = new DateTimeOffset(year, month, day, 0, 0, 0, TimeSpan.Zero);
            return true;
        }
    }
}
