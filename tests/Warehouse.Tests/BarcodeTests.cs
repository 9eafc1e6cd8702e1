using System;
using Warehouse.Controls.BarcodeScanner;
using Xunit;

namespace Warehouse.Tests
{
    /// <summary>GS1 parsing of a scanned barcode (Barcode through Gs1Identifier).</summary>
    public class BarcodeTests
    {
        private const string GS = "\u001d";
        private const string Gtin = "09501101530003";

        public BarcodeTests()
        {
            AppSettings.IgnoreLeadingZeros = true;
        }

        [Fact]
        public void UnmarkedLabelStartingWithGtinReadsItemExpiryAndLot()
        {
            // Day 00 is the last day of the month (a leap February here); the lot runs to the end.
            var barcode = new Barcode("01" + Gtin + "17240200" + "10LOT-7");

            Assert.True(barcode.IncludesEncodedData);
            Assert.Equal("9501101530003", barcode.ItemNo);
            Assert.Equal(new DateTimeOffset(2024, 2, 29, 0, 0, 0, TimeSpan.Zero), barcode.ExpirationDate);
            Assert.Equal("LOT-7", barcode.LotNo);
            Assert.False(barcode.MissingItemNo);
        }

        [Fact]
        public void MarkedLabelSplitsVariableFieldsAtGroupSeparators()
        {
            var barcode = new Barcode("]C1" + "01" + Gtin + "21SN-1" + GS + "3012" + GS + "3102001250" + "3203000500" + "11240101" + "375");

            Assert.True(barcode.IncludesEncodedData);
            Assert.Equal("9501101530003", barcode.ItemNo);
            Assert.Equal("SN-1", barcode.SerialNo);
            Assert.Equal(12m, barcode.VariableItemCount);
            Assert.Equal(12.5m, barcode.WeightKg);
            Assert.Equal(0.5m, barcode.WeightPounds);
            Assert.Equal(5m, barcode.ItemCount);
            Assert.Null(barcode.ExpirationDate);     // AI 11 (production date) is read and skipped
        }

        [Fact]
        public void LeadingGroupSeparatorMarksALotLabelWithoutItem()
        {
            var barcode = new Barcode(GS + "10LOT-9");

            Assert.True(barcode.IncludesEncodedData);
            Assert.True(barcode.MissingItemNo);
            Assert.Equal("LOT-9", barcode.LotNo);
        }

        [Theory]
        [InlineData("1000")]                                   // unmarked and not starting with a GTIN: an item number, not lot "00"
        [InlineData("]C1ABC")]                                 // marked, but no known identifier
        [InlineData("0109501101530004")]                       // wrong check digit
        [InlineData("01" + Gtin + "17240")]                    // fixed-length field cut short
        [InlineData("01" + Gtin + "10" + GS + "21X")]          // empty variable-length field
        [InlineData("01" + Gtin + "10ABCDEFGHIJKLMNOPQRSTU")]  // variable-length field over its 20 characters
        [InlineData("01" + Gtin + "10L1" + GS + "17241301")]   // month 13, after fields that were read well
        [InlineData("01" + Gtin + "17230229")]                 // 29 February in a common year
        [InlineData("]C1" + "30AB")]                           // count that is not a number
        [InlineData("01" + "0950110153" + GS + "003")]         // group separator inside a fixed-length field
        public void FaultyGs1LabelIsPlainAndSetsNoField(string text)
        {
            var barcode = new Barcode(text);

            Assert.False(barcode.IncludesEncodedData);
            Assert.Equal(text, barcode.Value);
            Assert.Equal("", barcode.ItemNo);
            Assert.Equal("", barcode.LotNo);
            Assert.Null(barcode.ExpirationDate);
        }

        [Theory]
        [InlineData(true, "12345678905")]
        [InlineData(false, "00012345678905")]
        public void IgnoreLeadingZerosTrimsTheGtin(bool ignore, string itemNo)
        {
            AppSettings.IgnoreLeadingZeros = ignore;

            Assert.Equal(itemNo, new Barcode("0100012345678905").ItemNo);
        }
    }
}
