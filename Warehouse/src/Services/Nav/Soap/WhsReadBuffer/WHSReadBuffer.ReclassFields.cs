/*
 * Holds one read-buffer record as exchanged with the WHSReadBuffer page, written by XmlSerializer
 * with one element per public read-write property. The three license-plate members are written
 * only when AppSettings.LicensePlatesEnabled is true, and the XmlIgnore members are local views
 * that never go over the wire.
 */
using Warehouse.Services.Nav.Base;
using Warehouse.Services.Nav.Soap.Base;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    public class WHSReadBuffer : ISyncNavModel
    {
        public string Key { get; set; }
        public int ServerEntryNo { get; set; }
        public string Description { get; set; }
        public string LocationCode { get; set; }
        public string ItemNo { get; set; }
        public string FromZoneCode { get; set; }
        public string FromBinCode { get; set; }
        /// <summary>
        /// Starting as an empty string rather than null means an empty element is written when
        /// license plates are enabled and no id was set.
        /// </summary>
        public string FromLicensePlateId { get; set; } = "";
        /// <summary>
        /// XmlSerializer calls a ShouldSerialize method named after a property to decide whether to
        /// emit it, so turning the setting off drops FromLicensePlateId, ToLicensePlateId and
        /// IsContainer from requests.
        /// </summary>
        public bool ShouldSerializeFromLicensePlateId() { return AppSettings.LicensePlatesEnabled; }
        public string ToZoneCode { get; set; }
        public string ToBinCode { get; set; }
        public string ToLicensePlateId { get; set; } = "";
        public bool ShouldSerializeToLicensePlateId() { return AppSettings.LicensePlatesEnabled; }
        public bool IsContainer { get; set; }
        public bool ShouldSerializeIsContainer() { return AppSettings.LicensePlatesEnabled; }
        public decimal Quantity { get; set; }
        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        public string VariantCode { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public string EntryNoGuid { get; set; }
        public string UserId { get; set; }
        public int LineNo { get; set; }

        [XmlIgnore] public int Entry_No { get { return ServerEntryNo; } set { ServerEntryNo = value; } }
        [XmlIgnore] public bool Completed { get { return true; } }
        [XmlIgnore] public decimal QtyPlaced { get { return Quantity; } }
        [XmlIgnore] public decimal QtyTaken { get { return Quantity; } }
        /// <summary>
        /// The int default of 0 gives false; a ServerEntryNo of 42 gives true, and GetSingleNavId
        /// then returns "42".
        /// </summary>
        [XmlIgnore] public bool IsInNAV { get { return ServerEntryNo > 0; } }
        public string GetSingleNavId()
        {
            return ServerEntryNo.ToString();
        }
    }
}
