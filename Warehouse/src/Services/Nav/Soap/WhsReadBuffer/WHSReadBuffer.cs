/*
 * Holds one line of warehouse work as sent to and read from the whsreadbuffer page, and builds
 * that line from a local document line. Several fields are written only when matching AppSettings
 * switches are on, through the ShouldSerialize methods that XmlSerializer calls before writing
 * each property. ServerEntryNo links the row to the server, and IsInNAV reads it.
 */
using System;
using System.Xml.Serialization;

using Warehouse.Models.DocumentLines;

namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    public class WHSReadBuffer
    {
        public string Key { get; set; }
        public int ServerEntryNo { get; set; }
        public WHSRBDocumentType Type { get; set; }
        public WHSRBSubtype Subtype { get; set; }
        /// <summary>
        /// XmlSerializer checks this method before writing Subtype. The setting is read at
        /// serialization time, not when the object is built, and with V5FeaturesEnabled false the
        /// element is left out.
        /// </summary>
        public bool ShouldSerializeSubtype() => AppSettings.V5FeaturesEnabled;
        public string DocNo { get; set; }
        public int LineNo { get; set; }
        public string ItemNo { get; set; }
        public string BinCode { get; set; }
        public string LicensePlateId { get; set; }
        /// <summary>
        /// LicensePlateId is written only when license plates are enabled. Otherwise even a
        /// non-null value is dropped.
        /// </summary>
        public bool ShouldSerializeLicensePlateId() => AppSettings.LicensePlatesEnabled;
        public decimal Quantity { get; set; }
        public decimal QuantityBase { get; set; }
        /// <summary>
        /// The three base-unit fields depend on the same switch,
        /// ActivitiesSupportBaseUnitOfMeasure, so they are always sent or dropped together.
        /// </summary>
        public bool ShouldSerializeQuantityBase() => AppSettings.ActivitiesSupportBaseUnitOfMeasure;
        public bool UsingBaseUnitOfMeasure { get; set; }
        public bool ShouldSerializeUsingBaseUnitOfMeasure() => AppSettings.ActivitiesSupportBaseUnitOfMeasure;
        public decimal QtyPerUnitOfMeasure { get; set; }
        public bool ShouldSerializeQtyPerUnitOfMeasure() => AppSettings.ActivitiesSupportBaseUnitOfMeasure;
        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        public string LocationCode { get; set; }
        public string VariantCode { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public string UserId { get; set; }
        public int PackageNo { get; set; }
        public WHSRBActivityType ActivityType { get; set; }
        public string EntryNoGuid { get; set; }
        public bool HasSublines { get; set; }
        public int SublineNo { get; set; }

        [XmlElement(DataType = "date")]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// An unset date keeps the default year 1, which fails the Year &gt; 1900 test, so lines
        /// without an expiration date send no element. A set date is also sent only when
        /// V5FeaturesEnabled is true.
        /// </summary>
        public bool ShouldSerializeExpirationDate() => ExpirationDate.Year > 1900 && AppSettings.V5FeaturesEnabled;

        [XmlIgnore]
        public bool IsInNAV => ServerEntryNo > 0;

        public WHSReadBuffer() { }

        public WHSReadBuffer(IDocumentLine line)
        {
            // line.DocType is mapped three ways through ServicesHelper. The int results are cast
            // without checking that they are defined enum values.
            Type = (WHSRBDocumentType)ServicesHelper.GetBcDocType(line.DocType);
            ActivityType = (WHSRBActivityType)ServicesHelper.GetBcDocActivityType(line.DocType);
            Subtype = (WHSRBSubtype)ServicesHelper.GetBcDocSubtype(line.DocType);
            DocNo = line.No;
            LineNo = line.LineNo;
            ItemNo = line.ItemNo;
            // The bin the user picked takes precedence. For example, SelectedBinCode null with
            // BinCode U1 gives U1, while SelectedBinCode U2 gives U2.
            BinCode = line.SelectedBinCode ?? line.BinCode;
            LicensePlateId = line.SelectedLicensePlateId;
            // Quantity and QuantityBase come from the line's selected amounts and are converted to
            // decimal.
            Quantity = Convert.ToDecimal(line.SelectedQuantity);
            QuantityBase = Convert.ToDecimal(line.SelectedQuantityBase);
            UsingBaseUnitOfMeasure = line.UsingBaseUnitOfMeasure;
            LotNo = line.LotNo;
            SerialNo = line.SerialNo;
            LocationCode = line.LocationCode;
            VariantCode = line.VariantCode;
            UnitOfMeasureCode = line.UnitOfMeasureCode;
            QtyPerUnitOfMeasure = Convert.ToDecimal(line.QtyPerUnitOfMeasure);
            // UserId comes from the connection settings rather than the line, so each row built
            // here carries the currently configured user.
            UserId = AppSettings.ConnectionSettings.UserId;
            // Rows built from a document line always start with PackageNo 0.
            PackageNo = 0;
            EntryNoGuid = line.Id;
            // Copying the line's ServerEntryNo means a line already stored on the server yields a
            // row whose IsInNAV is true.
            ServerEntryNo = line.ServerEntryNo;
            HasSublines = line.HasSublines;
            SublineNo = line.SublineNo;

            // A present expiration date is converted to UTC, and only its date is written. For
            // example, 00:30 at UTC+2 becomes 22:30 UTC, so the previous day is sent. A null
            // expiration date leaves the default, which ShouldSerializeExpirationDate filters out.
            if (line.ExpirationDate != null)
                ExpirationDate = line.ExpirationDate.Value.UtcDateTime;
        }
    }
}
