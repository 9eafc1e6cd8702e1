/*
 * Holds the XML shapes for the whsinventorybuffer page service's create, update, delete and read
 * calls on inventory buffer records. Each *_RequestBody wraps one operation element and builds its
 * parameter object in its constructor, and each *_ResultBody receives the matching *_Result
 * element. Single-record operations carry one WHSInventoryBuffer, and the Multiple variants carry
 * a list under a WHSInventoryBuffer_List wrapper. Delete addresses a record by Key and Read by
 * ServerEntryNo. WHSInventoryBuffer can be filled from an inventory line, and its license plate
 * fields are sent only while license plates are enabled in settings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Warehouse.Models.DocumentLines;
using Warehouse.Services.Nav.Soap.Base;

namespace Warehouse.Services.Nav.Soap.WhsInventoryBuffer {
    #region CreateBody

    /// <summary>
    /// The Create request uses the lower-case namespace whsinventorybuffer, like every other
    /// element here. Namespace matching is case-sensitive, so a mixed-case form is
    /// not interchangeable.
    /// </summary>
    public class Create_RequestBody {
        [XmlElement(
            "Create",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Create_Request Params { get; set; }

        /// <summary>
        /// Params is created here so the Create element is always written, even before the caller
        /// assigns a WHSInventoryBuffer; if that stays null, the element goes out empty.
        /// </summary>
        public Create_RequestBody() {
            Params = new Create_Request();
        }
    }

    public class Create_ResultBody {
        [XmlElement(
            "Create_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Create_Result Result { get; set; }
    }

    #endregion

    #region CreateMultipleBody

    public class CreateMultiple_RequestBody {
        [XmlElement(
            "CreateMultiple",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public CreateMultiple_Request Params { get; set; }

        public CreateMultiple_RequestBody() {
            Params = new CreateMultiple_Request();
        }
    }

    public class CreateMultiple_ResultBody {
        [XmlElement(
            "CreateMultiple_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public CreateMultiple_Result Result { get; set; }
    }

    #endregion

    #region UpdateBody

    public class Update_RequestBody {
        [XmlElement(
            "Update",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Update_Request Params { get; set; }

        public Update_RequestBody() {
            Params = new Update_Request();
        }
    }

    public class Update_ResultBody {
        [XmlElement(
            "Update_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Update_Result Result { get; set; }
    }

    #endregion

    #region UpdateMultipleBody

    public class UpdateMultiple_RequestBody {
        [XmlElement(
            "UpdateMultiple",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public UpdateMultiple_Request Params { get; set; }

        public UpdateMultiple_RequestBody() {
            Params = new UpdateMultiple_Request();
        }
    }

    public class UpdateMultiple_ResultBody {
        [XmlElement(
            "UpdateMultiple_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public UpdateMultiple_Result Result { get; set; }
    }

    #endregion

    #region DeleteBody

    public class Delete_RequestBody {
        [XmlElement(
            "Delete",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Delete_Request Params { get; set; }

        public Delete_RequestBody() {
            Params = new Delete_Request();
        }
    }

    public class Delete_ResultBody {
        [XmlElement(
            "Delete_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Delete_Result Result { get; set; }
    }

    #endregion

    #region ReadBody

    public class Read_RequestBody {
        [XmlElement(
            "Read",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Read_Request Params { get; set; }

        public Read_RequestBody() {
            Params = new Read_Request();
        }
    }

    public class Read_ResultBody {
        [XmlElement(
            "Read_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public Read_Result Result { get; set; }
    }

    #endregion

    #region ReadMultipleBody

    public class ReadMultiple_RequestBody {
        [XmlElement(
            "ReadMultiple",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public ReadMultiple_Request Params { get; set; }

        public ReadMultiple_RequestBody() {
            Params = new ReadMultiple_Request();
        }
    }

    public class ReadMultiple_ResultBody {
        [XmlElement(
            "ReadMultiple_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whsinventorybuffer"
        )]
        public ReadMultiple_Result Result { get; set; }
    }

    #endregion

    #region WHSInventoryBuffer

    /// <summary>
    /// Record as exchanged with the inventory buffer page. Properties without attributes are
    /// written as elements named after the property, in the namespace of the enclosing operation
    /// element, and null strings are left out. Key and ServerEntryNo identify the server-side
    /// record, while EntryNoGuid carries the client line's id.
    /// </summary>
    public class WHSInventoryBuffer {
        public string Key { get; set; }

        public int ServerEntryNo { get; set; }

        public string ItemNo { get; set; }

        public string VariantCode { get; set; }

        public string LocationCode { get; set; }

        public string BinCode { get; set; }

        public string LicensePlateId { get; set; }

        /// <summary>
        /// XmlSerializer calls this method to decide whether to write LicensePlateId; when license
        /// plates are disabled in AppSettings, the element is omitted entirely, whatever the
        /// property holds. The same rule applies to LicensePlateTypeCode and IsContainer below.
        /// </summary>
        public bool ShouldSerializeLicensePlateId() => AppSettings.LicensePlatesEnabled;

        public string LicensePlateTypeCode { get; set; }

        public bool ShouldSerializeLicensePlateTypeCode() => AppSettings.LicensePlatesEnabled;

        public string LotNo { get; set; }

        public string SerialNo { get; set; }

        public decimal Quantity { get; set; }

        public string UserId { get; set; }

        public string Description { get; set; }

        public string Description2 { get; set; }

        public string UnitOfMeasureCode { get; set; }

        public string EntryNoGuid { get; set; }

        /// <summary>
        /// The line constructor does not fill LineNo, so records built from an inventory line send
        /// 0 here.
        /// </summary>
        public int LineNo { get; set; }

        public bool IsContainer { get; set; }

        public bool ShouldSerializeIsContainer() => AppSettings.LicensePlatesEnabled;

        /// <summary>
        /// True only when ServerEntryNo is above 0; a new instance, or one built from a line whose
        /// ServerEntryNo is 0 or negative, reports false. XmlIgnore keeps this computed flag out of
        /// the XML.
        /// </summary>
        [XmlIgnore]
        public bool IsInNAV => ServerEntryNo > 0;

        /// <summary>
        /// XmlSerializer needs this parameterless constructor to build records while reading
        /// Create, Update, Read and ReadMultiple replies.
        /// </summary>
        public WHSInventoryBuffer() {
        }

        /// <summary>
        /// Copies an inventory line into a record for sending. UserId comes from the connection
        /// settings rather than the line, Key is left null, and LineNo stays 0.
        /// </summary>
        public WHSInventoryBuffer(Models.InventoryLine line) {
            ItemNo = line.ItemNo;
            BinCode = line.BinCode;
            Quantity = Convert.ToDecimal(line.QuantityVerified);
            // Description keeps at most the first 50 characters, and null stays null. For a
            // 120-character text, characters 0-49 go here, characters 50-99 go to Description2,
            // and the last 20 are dropped.
            Description = line.Description?.Substring(0, Math.Min(line.Description.Length, 50));
            // Description2 takes the next slice of up to 50 characters. It is an empty string, not
            // null, when the text is null or 50 characters or shorter; a 70-character text gives
            // it characters 50-69.
            Description2 = line.Description != null && line.Description.Length > 50
                ? line.Description.Substring(50, Math.Min(line.Description.Length - 50, 50))
                : "";
            LotNo = line.LotNo;
            SerialNo = line.SerialNo;
            LocationCode = line.LocationCode;
            VariantCode = line.VariantCode;
            UnitOfMeasureCode = line.UnitOfMeasureCode;
            UserId = AppSettings.ConnectionSettings.UserId;
            EntryNoGuid = line.Id;
            ServerEntryNo = line.ServerEntryNo;
            LicensePlateId = line.LicensePlateId;
            // A null type code is replaced with an empty string, so with license plates enabled
            // this element is always written, while a null LicensePlateId is simply omitted.
            LicensePlateTypeCode = line.LicensePlateTypeCode ?? "";
            IsContainer = line.IsContainer;
        }
    }

    #endregion

    #region Create Request

    public class Create_Request {
        [XmlElement("WHSInventoryBuffer")]
        public WHSInventoryBuffer WHSInventoryBuffer { get; set; }
    }

    #endregion

    #region CreateMultiple Request

    public class CreateMultiple_Request {
        /// <summary>
        /// XmlArray wraps the records in one WHSInventoryBuffer_List element with a
        /// WHSInventoryBuffer child per item; a null list omits the wrapper, and an empty list
        /// writes it with no children.
        /// </summary>
        [XmlArray("WHSInventoryBuffer_List")]
        [XmlArrayItem(typeof(WHSInventoryBuffer), ElementName = "WHSInventoryBuffer")]
        public List<WHSInventoryBuffer> WHSInventoryBufferList { get; set; }
    }

    #endregion

    #region Update Request

    public class Update_Request {
        [XmlElement("WHSInventoryBuffer")]
        public WHSInventoryBuffer WHSInventoryBuffer { get; set; }
    }

    #endregion

    #region UpdateMultiple Request

    public class UpdateMultiple_Request {
        [XmlArray("WHSInventoryBuffer_List")]
        [XmlArrayItem(typeof(WHSInventoryBuffer), ElementName = "WHSInventoryBuffer")]
        public List<WHSInventoryBuffer> WHSInventoryBufferList { get; set; }
    }

    #endregion

    #region Delete Request

    /// <summary>
    /// Delete addresses the record by its Key string, not by ServerEntryNo.
    /// </summary>
    public class Delete_Request {
        /// <summary>
        /// Record Key
        /// </summary>
        [XmlElement("Key")]
        public string Key { get; set; }
    }

    #endregion

    #region Read Request

    /// <summary>
    /// Read identifies the record by ServerEntryNo, written as an element of that name; an unset
    /// value sends 0.
    /// </summary>
    public class Read_Request {
        /// <summary>
        /// Record Key
        /// </summary>
        public int ServerEntryNo { get; set; }
    }

    #endregion

    #region ReadMultiple Request

    /// <summary>
    /// Each NavFilter becomes its own filter element with Field and Criteria children, with no
    /// wrapper element. SetSize is an int and is always written, as 0 when not set, while a null
    /// BookmarkKey is omitted.
    /// </summary>
    public class ReadMultiple_Request {
        /// <summary>
        /// Filter Array
        /// </summary>
        [XmlElement("filter")]
        public List<NavFilter> Filters { get; set; }

        /// <summary>
        /// Bookmark Key
        /// </summary>
        [XmlElement("bookmarkKey")]
        public string BookmarkKey { get; set; }

        /// <summary>
        /// Set Size
        /// </summary>
        [XmlElement("setSize")]
        public int SetSize { get; set; }
    }

    #endregion

    #region Create Result

    public class Create_Result {
        /// <summary>
        /// Record inserted
        /// </summary>
        /// <remarks>Xsd = true</remarks>
        [XmlElement("WHSInventoryBuffer")]
        public WHSInventoryBuffer WHSInventoryBuffer { get; set; }
    }

    #endregion

    #region CreateMultiple Result

    public class CreateMultiple_Result {
        /// <summary>
        /// Records inserted
        /// </summary>
        [XmlArray("WHSInventoryBuffer_List")]
        [XmlArrayItem(typeof(WHSInventoryBuffer), ElementName = "WHSInventoryBuffer")]
        public List<WHSInventoryBuffer> WHSInventoryBufferList { get; set; }
    }

    #endregion

    #region Update Result

    public class Update_Result {
        /// <summary>
        /// Record updated
        /// </summary>
        /// <remarks>Xsd = true</remarks>
        [XmlElement("WHSInventoryBuffer")]
        public WHSInventoryBuffer WHSInventoryBuffer { get; set; }
    }

    #endregion

    #region UpdateMultiple Result

    public class UpdateMultiple_Result {
        /// <summary>
        /// Records updated
        /// </summary>
        [XmlArray("WHSInventoryBuffer_List")]
        [XmlArrayItem(typeof(WHSInventoryBuffer), ElementName = "WHSInventoryBuffer")]
        public List<WHSInventoryBuffer> WHSInventoryBufferList { get; set; }
    }

    #endregion

    #region Delete Result

    /// <summary>
    /// The outer Delete_Result element holds an inner Delete_Result element whose true or false
    /// text maps to Deleted; if the inner element is missing, Deleted stays false.
    /// </summary>
    public class Delete_Result {
        /// <summary>
        /// Record Deleted or Not
        /// </summary>
        /// <remarks>Xsd = true</remarks>
        [XmlElement("Delete_Result")]
        public bool Deleted { get; set; }
    }

    #endregion

    #region Read Result

    public class Read_Result {
        /// <summary>
        /// Record Read
        /// </summary>
        /// <remarks>Xsd = true</remarks>
        [XmlElement("WHSInventoryBuffer")]
        public WHSInventoryBuffer WHSInventoryBuffer { get; set; }
    }

    #endregion

    #region ReadMultiple Result

    /// <summary>
    /// XmlArray treats the inner ReadMultiple_Result element, nested in the outer one of the same
    /// name, as the list wrapper, and each WHSInventoryBuffer child becomes one list entry.
    /// </summary>
    public class ReadMultiple_Result {
        /// <summary>
        /// Records Read
        /// </summary>
        [XmlArray("ReadMultiple_Result")]
        [XmlArrayItem(typeof(WHSInventoryBuffer), ElementName = "WHSInventoryBuffer")]
        public List<WHSInventoryBuffer> WHSInventoryBufferList { get; set; }
    }

    #endregion
}
