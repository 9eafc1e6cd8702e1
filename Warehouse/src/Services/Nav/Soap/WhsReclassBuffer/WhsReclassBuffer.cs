/*
 * Models one reclass-buffer record for the WHSReclassBuffer page, with the same serialized fields,
 * license-plate switches and XmlIgnore views as the read-buffer record. It adds a constructor that
 * builds a record from an ad hoc movement. The parameterless constructor lets XmlSerializer create
 * instances when reading replies.
 */
using Warehouse.Services.Nav.Base;
using System;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.WhsReclassBuffer
{
    public class WHSReclassBuffer : ISyncNavModel
    {
        public string Key { get; set; }
        public int ServerEntryNo { get; set; }
        public string Description { get; set; }
        public string LocationCode { get; set; }
        public string ItemNo { get; set; }
        public string FromZoneCode { get; set; }
        public string FromBinCode { get; set; }
        public string FromLicensePlateId { get; set; } = "";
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

        [XmlIgnore] public int Entry_No { get {return ServerEntryNo;} set{ServerEntryNo = value;} }
        [XmlIgnore] public bool Completed { get {return true;} }
        [XmlIgnore] public decimal QtyPlaced { get {return Quantity;} }
        [XmlIgnore] public decimal QtyTaken { get {return Quantity;} }
        [XmlIgnore] public bool IsInNAV { get {return ServerEntryNo > 0;} }

        public WHSReclassBuffer()
        {

        }

        public WHSReclassBuffer(Models.AdHocMovement mov)
        {
            LocationCode = mov.LocationCode;
            ItemNo = mov.ItemNo;
            // Description is cut to at most 50 characters: an 80-character text keeps its first
            // 50, a 12-character one is kept whole, and null stays null through the
            // null-conditional call.
            Description = mov.Description?.Substring(0, Math.Min(mov.Description.Length, 50));
            FromZoneCode = mov.FromZoneCode;
            FromBinCode = mov.FromBinCode;
            // Copying the movement's ids replaces the empty-string defaults, so a null id on the
            // movement becomes null here.
            FromLicensePlateId = mov.FromLicensePlateId;
            ToZoneCode = mov.ToZoneCode;
            ToBinCode = mov.ToBinCode;
            ToLicensePlateId = mov.ToLicensePlateId;
            // QtyPlaced is converted with Convert.ToDecimal, and since QtyPlaced and QtyTaken both
            // mirror Quantity, either one reads back this value.
            Quantity = Convert.ToDecimal(mov.QtyPlaced);
            LotNo = mov.LotNo;
            SerialNo = mov.SerialNo;
            VariantCode = mov.VariantCode;
            UnitOfMeasureCode = mov.UnitOfMeasureCode;
            // The movement's Id is kept in EntryNoGuid, and ServerEntryNo copies the movement's
            // server number, so IsInNAV is true only when that number is above 0.
            EntryNoGuid = mov.Id;
            ServerEntryNo = mov.ServerEntryNo;
            // UserId comes from the connection settings rather than the movement; Key and LineNo
            // are not set, so they stay null and 0.
            UserId = AppSettings.ConnectionSettings.UserId;
            IsContainer = mov.IsContainer;
        }

        public string GetSingleNavId()
        {
            return ServerEntryNo.ToString();
        }
    }
}
