/*
 * Checks the app's XAML value converters, one case per row, by calling Convert directly with the
 * invariant culture. Converters that read theme values from the application's resources run inside
 * WithResources. It swaps Application.Current for the duration of the check and puts the previous
 * one back even when the assertion fails. Without resources, the converters show the fallback they
 * use when no application is present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Warehouse.Converters;
using Warehouse.Models;
using Warehouse.Models.Questionnaires;
using Warehouse.Resources;
using Xamarin.Forms;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>The XAML converters of Warehouse/src/Converters, one row per branch.</summary>
    public class ConverterTests
    {
        /// <summary>
        /// Uses the invariant culture so that number texts do not depend on the machine's settings.
        /// </summary>
        private static object Convert(IValueConverter converter, object value, object parameter = null) =>
            converter.Convert(value, typeof(object), parameter, CultureInfo.InvariantCulture);

        /// <summary>
        /// A lazy iterator rather than a collection, to check that IsListEmpty also handles
        /// sequences that have no Count.
        /// </summary>
        private static IEnumerable<int> Yield(int count)
        {
            for (var i = 0; i < count; i++)
                yield return i;
        }

        /// <summary>Runs with an application whose resources hold the given values, or with none.</summary>
        private static void WithResources(Dictionary<string, object> resources, Action action)
        {
            Phone.Start();
            var previous = Application.Current;
            // Cleared first so that, with null resources, the converters find no application at
            // all.
            Application.Current = null;
            if (resources != null)
            {
                var app = new Application();
                foreach (var pair in resources)
                    app.Resources[pair.Key] = pair.Value;
            }
            try
            {
                action();
            }
            finally
            {
                // Restored even when the check throws, so later tests see the application they
                // had.
                Application.Current = previous;
            }
        }

        [Theory]
        [InlineData("InverseBoolean", true, false)]
        [InlineData("InverseBoolean", null, true)]
        [InlineData("IsNotNull", null, false)]
        [InlineData("IsNotNull", "x", true)]
        [InlineData("NullOrValueBoolean", null, false)]
        [InlineData("NullOrValueBoolean", false, false)]
        [InlineData("NullOrValueBoolean", "x", true)]
        [InlineData("IsZero", 0, true)]
        [InlineData("IsZero", 1.5, false)]
        [InlineData("IsZero", "5", true)]        // a text is not a number
        [InlineData("IsNotZero", 0, false)]
        [InlineData("IsNotZero", 3, true)]
        [InlineData("StringHasValue", "a", true)]
        [InlineData("StringHasValue", "", false)]
        [InlineData("StringHasValue", 5, false)]
        [InlineData("IsNullOrEmptyString", null, true)]
        [InlineData("IsNullOrEmptyString", "a", false)]
        public void BooleanResults(string name, object value, bool expected)
        {
            // Finds the converter by name in the app's assembly and creates it with its
            // parameterless constructor; for example, IsZero becomes
            // Warehouse.Converters.IsZeroConverter.
            var converter = (IValueConverter)Activator.CreateInstance(typeof(OneWayConverter).Assembly.GetType("Warehouse.Converters." + name + "Converter"));

            Assert.Equal(expected, Convert(converter, value));
        }

        /// <summary>
        /// Null counts as empty, like an empty list or an iterator that yields nothing.
        /// </summary>
        public static TheoryData<object, bool> Lists => new TheoryData<object, bool>
        {
            { null, true },
            { new List<int>(), true },
            { new List<int> { 1 }, false },
            { Yield(0), true },
            { Yield(2), false },
        };

        [Theory]
        [MemberData(nameof(Lists))]
        public void IsListEmpty(object list, bool expected)
        {
            Assert.Equal(expected, Convert(new IsListEmptyConverter(), list));
        }

        [Theory]
        [InlineData(null, null, "-")]
        [InlineData("", "n/a", "n/a")]
        [InlineData(12, null, "12")]
        public void DefaultIfEmptyString(object value, string parameter, string expected)
        {
            // With no parameter, an empty value shows "-". A parameter replaces that text, and a
            // non-string value is shown as its text.
            Assert.Equal(expected, Convert(new DefaultIfEmptyStringConverter(), value, parameter));
        }

        [Fact]
        public void TextsFromTheStrings()
        {
            Assert.Equal(WarehouseStrings.Lock, Convert(new LockStatusTextConverter(), null));
            Assert.Equal(WarehouseStrings.Unlock, Convert(new LockStatusTextConverter(), "ADMIN"));
            Assert.Equal(WarehouseStrings.Receipt, Convert(new WarehouseDocTypeToStringConverter(), WarehouseDocType.Receipt));
            Assert.Equal(WarehouseStrings.Receipts, Convert(new WarehouseDocTypeToStringConverter(), WarehouseDocType.Receipt, "Plural"));
            // A value that is not a document type is shown as its text, so 7 becomes "7"; null
            // becomes an empty string.
            Assert.Equal("7", Convert(new WarehouseDocTypeToStringConverter(), 7));
            Assert.Equal("", Convert(new WarehouseDocTypeToStringConverter(), null));
        }

        [Theory]
        [InlineData(true, "\uf49c")]
        [InlineData(null, "\uf466")]
        public void ContainerIcon(object hasContents, string icon)
        {
            Assert.Equal(icon, Convert(new ContainerIconConverter(), hasContents));
        }

        [Theory]
        [InlineData(null, null, 0d)]
        [InlineData("lot L1", null, 22d)]
        [InlineData("lot L1", 30d, 30d)]
        public void ExtraInfoRowHeight(string extraInfo, object themeHeight, double expected)
        {
            // Without a theme height there is no application, and a line with extra info gets 22.
            // The theme value, 30, wins when present, and no extra info gives 0.
            var resources = themeHeight == null ? null : new Dictionary<string, object> { ["ListSubtitleLineHeight"] = themeHeight };

            WithResources(resources, () => Assert.Equal(new GridLength(expected), Convert(new ExtraInfoRowHeightConverter(), extraInfo)));
        }

        [Theory]
        [InlineData(QuestionnaireStatus.RequiredPending, true, "warning")]
        [InlineData(QuestionnaireStatus.RelatedRequiredPending, true, "warning")]
        [InlineData(QuestionnaireStatus.Ok, true, "text")]
        [InlineData(QuestionnaireStatus.RequiredPending, false, null)]
        public void QuestionnaireStatusColor(QuestionnaireStatus status, bool themed, string expected)
        {
            var resources = themed ? new Dictionary<string, object> { ["WarningQuantityLabelColor"] = "warning", ["DefaultTextColor"] = "text" } : null;

            // Without a theme, the converter returns Color.Default. Both pending statuses use the
            // warning colour, and Ok uses the text colour.
            WithResources(resources, () => Assert.Equal(expected ?? (object)Color.Default, Convert(new QuestionnaireStatusToColorConverter(), status)));
        }

        /// <summary>
        /// Width is 14 per character. One number takes at least 5 characters, so 14 × 5 = 70, and 7
        /// digits give 98. With an outstanding quantity, both sides take the wider side's length,
        /// so 4 + 1 + 4 = 9 characters give 126.
        /// </summary>
        public static TheoryData<object[], double> QuantityWidths => new TheoryData<object[], double>
        {
            { new object[] { null }, 70 },                  // one number: at least 5 characters of 14
            { new object[] { 1234567 }, 98 },               // 7 digits
            { new object[] { 1234, 2 }, 126 },              // "1234 / 2": 4 characters twice and the slash
            { new object[] { 12.5, 3 }, 98 },               // at least 3 characters each side
            { new object[] { 1234, null }, 70 },            // no outstanding quantity: one number
        };

        [Theory]
        [MemberData(nameof(QuantityWidths))]
        public void QuantityLabelWidth(object[] values, double expected)
        {
            var converter = new QuantityLabelWidthConverter();
            // A single value is passed on its own and several are passed as an array, the two
            // shapes the converter accepts.
            var width = values.Length == 1
                ? converter.Convert(values[0], typeof(GridLength), null, CultureInfo.InvariantCulture)
                : converter.Convert(values, typeof(GridLength), null, CultureInfo.InvariantCulture);

            Assert.Equal(new GridLength(expected), width);
        }
    }
}
