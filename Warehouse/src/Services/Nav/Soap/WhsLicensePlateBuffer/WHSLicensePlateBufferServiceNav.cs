/*
 * Holds the XML shapes for the whslicenseplatebuffer page service, mirroring the inventory buffer
 * operations. Each *_RequestBody wraps a Create, CreateMultiple, Update, UpdateMultiple, Delete,
 * Read or ReadMultiple element in that page's lower-case namespace, and each *_ResultBody receives
 * the matching *_Result. WHSLicensePlateBuffer is filled from any IDocumentLine; it takes the
 * document type, subtype and activity type through ServicesHelper and casts them to the
 * read-buffer enums. Multiple operations carry a WHSLicensePlateBuffer_List wrapper, Delete goes
 * by Key and Read by ServerEntryNo.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Warehouse.Models.DocumentLines;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;

namespace Warehouse.Services.Nav.Soap.WhsLicensePlateBuffer {
    #region CreateBody

    public class Create_RequestBody {
        [XmlElement(
            "Create",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Create_Request Params { get; set; }

        /// <summary>
        /// Building Create_Request here ensures the Create element is always written; the caller
        /// only assigns the WHSLicensePlateBuffer.
        /// </summary>
        public Create_RequestBody() {
            Params = new Create_Request();
        }
    }

    public class Create_ResultBody {
        [XmlElement(
            "Create_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Create_Result Result { get; set; }
    }

    #endregion

    #region CreateMultipleBody

    public class CreateMultiple_RequestBody {
        [XmlElement(
            "CreateMultiple",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public CreateMultiple_Request Params { get; set; }

        public CreateMultiple_RequestBody() {
            Params = new CreateMultiple_Request();
        }
    }

    public class CreateMultiple_ResultBody {
        [XmlElement(
            "CreateMultiple_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public CreateMultiple_Result Result { get; set; }
    }

    #endregion

    #region UpdateBody

    public class Update_RequestBody {
        [XmlElement(
            "Update",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Update_Request Params { get; set; }

        public Update_RequestBody() {
            Params = new Update_Request();
        }
    }

    public class Update_ResultBody {
        [XmlElement(
            "Update_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Update_Result Result { get; set; }
    }

    #endregion

    #region UpdateMultipleBody

    public class UpdateMultiple_RequestBody {
        [XmlElement(
            "UpdateMultiple",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public UpdateMultiple_Request Params { get; set; }

        public UpdateMultiple_RequestBody() {
            Params = new UpdateMultiple_Request();
        }
    }

    public class UpdateMultiple_ResultBody {
        [XmlElement(
            "UpdateMultiple_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public UpdateMultiple_Result Result { get; set; }
    }

    #endregion

    #region DeleteBody

    public class Delete_RequestBody {
        [XmlElement(
            "Delete",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Delete_Request Params { get; set; }

        public Delete_RequestBody() {
            Params = new Delete_Request();
        }
    }

    public class Delete_ResultBody {
        [XmlElement(
            "Delete_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Delete_Result Result { get; set; }
    }

    #endregion

    #region ReadBody

    public class Read_RequestBody {
        [XmlElement(
            "Read",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Read_Request Params { get; set; }

        public Read_RequestBody() {
            Params = new Read_Request();
        }
    }

    public class Read_ResultBody {
        [XmlElement(
            "Read_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public Read_Result Result { get; set; }
    }

    #endregion

    #region ReadMultipleBody

    public class ReadMultiple_RequestBody {
        [XmlElement(
            "ReadMultiple",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public ReadMultiple_Request Params { get; set; }

        /// <summary>
        /// The new request has no filters and no bookmark, and its SetSize is 0 until the caller
        /// sets them.
        /// </summary>
        public ReadMultiple_RequestBody() {
            Params = new ReadMultiple_Request();
        }
    }

    public class ReadMultiple_ResultBody {
        [XmlElement(
            "ReadMultiple_Result",
            Namespace = "urn:microsoft-dynamics-schemas/page/whslicenseplatebuffer"
        )]
        public ReadMultiple_Result Result { get; set; }
    }

    #endregion

    #region WHSLicensePlateBuffer

    /// <summary>
    /// Record as exchanged with the license plate buffer page. Unlike the inventory record, it has
    /// no ShouldSerialize methods, so every non-null property is written whatever the license plate
    /// setting is, each under an element named after the property.
    /// </summary>
    public class WHSLicensePlateBuffer {
        public string Key { get; set; }

        public int ServerEntryNo { get; set; }

        public WHSRBDocumentType Type { get; set; }

        public WHSRBSubtype Subtype { get; set; }

        public WHSRBActivityType ActivityType { get; set; }

        public string DocNo { get; set; }

        public string EntryNoGuid { get; set; }

        public string UserId { get; set; }

        public string LicensePlateId { get; set; }

        /// <summary>
        /// The line constructor does not fill NewLicensePlate or NewLicensePlateTypeCode, so unless
        /// set afterwards they go out as false and omitted.
        /// </summary>
        public bool NewLicensePlate { get; set; }

        public string NewLicensePlateTypeCode { get; set; }

        public string LocationCode { get; set; }

        public string BinCode { get; set; }

        public string ItemNo { get; set; }

        public bool HasContents { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// IntDocType carries the line's DocType as a plain number, alongside Type, Subtype and
        /// ActivityType, which are all derived from that same DocType.
        /// </summary>
        public int IntDocType { get; set; }

        /// <summary>
        /// Kept out of the XML; true only for a ServerEntryNo above 0, so a fresh instance, or one
        /// built from a line with ServerEntryNo 0, reads false.
        /// </summary>
        [XmlIgnore]
        public bool IsInNAV => ServerEntryNo > 0;

        /// <summary>
        /// XmlSerializer requires this parameterless constructor when it creates records from
        /// Create, Update, Read and ReadMultiple replies.
        /// </summary>
        public WHSLicensePlateBuffer() {
        }

        /// <summary>
        /// Fills a record from a document line for sending. All three classification fields come
        /// from the single line.DocType value, the plate id is taken from line.SerialNo, UserId
        /// comes from the connection settings, and Key is left null.
        /// </summary>
        public WHSLicensePlateBuffer(IDocumentLine line) {
            ServerEntryNo = line.ServerEntryNo;
            // The casts accept any number, but XmlSerializer fails when writing an enum value that
            // has no named member, so the helper results must match members of WHSRBDocumentType,
            // WHSRBSubtype and WHSRBActivityType.
            Type = (WHSRBDocumentType) ServicesHelper.GetBcDocType(line.DocType);
            Subtype = (WHSRBSubtype) ServicesHelper.GetBcDocSubtype(line.DocType);
            ActivityType = (WHSRBActivityType) ServicesHelper.GetBcDocActivityType(line.DocType);
            DocNo = line.No;
            EntryNoGuid = line.Id;
            UserId = AppSettings.ConnectionSettings.UserId;
            LicensePlateId = line.SerialNo;
            LocationCode = line.LocationCode;
            // BinCode is set only when the line's selected quantity is above 0, taking
            // SelectedBinCode or, when that is null, BinCode. With a selected quantity of 0,
            // BinCode stays null and is left out of the XML.
            if (line.SelectedQuantity > 0) {
                BinCode = line.SelectedBinCode ?? line.BinCode;
            }

            ItemNo = line.ItemNo;
            HasContents = line.HasContents;
            Description = line.Description;
            IntDocType = (int)line.DocType;
        }
    }

    #endregion

    #region Create Request

    public class Create_Request {
        [XmlElement("WHSLicensePlateBuffer")]
        public WHSLicensePlateBuffer WHSLicensePlateBuffer { get; set; }
    }

    #endregion

    #region CreateMultiple Request

    public class CreateMultiple_Request {
        /// <summary>
        /// Each record in the list becomes a WHSLicensePlateBuffer child of one
        /// WHSLicensePlateBuffer_List element; a null list drops the wrapper element altogether.
        /// </summary>
        [XmlArray("WHSLicensePlateBuffer_List")]
        [XmlArrayItem(typeof(WHSLicensePlateBuffer), ElementName = "WHSLicensePlateBuffer")]
        public List<WHSLicensePlateBuffer> WHSLicensePlateBufferList { get; set; }
    }

    #endregion

    #region Update Request

    public class Update_Request {
        [XmlElement("WHSLicensePlateBuffer")]
        public WHSLicensePlateBuffer WHSLicensePlateBuffer { get; set; }
    }

    #endregion

    #region UpdateMultiple Request

    public class UpdateMultiple_Request {
        [XmlArray("WHSLicensePlateBuffer_List")]
        [XmlArrayItem(typeof(WHSLicensePlateBuffer), ElementName = "WHSLicensePlateBuffer")]
        public List<WHSLicensePlateBuffer> WHSLicensePlateBufferList { get; set; }
    }

    #endregion

    #region Delete Request

    /// <summary>
    /// Delete takes only the record's Key string; ServerEntryNo and EntryNoGuid play no part.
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
    /// Read takes the integer ServerEntryNo, written as an element named after the property; 0 is
    /// sent when it is unset.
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
    /// Filters are written as repeated filter elements directly under ReadMultiple, each with Field
    /// and Criteria; bookmarkKey is left out when null, and setSize always appears.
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
        [XmlElement("WHSLicensePlateBuffer")]
        public WHSLicensePlateBuffer WHSLicensePlateBuffer { get; set; }
    }

    #endregion

    #region CreateMultiple Result

    public class CreateMultiple_Result {
        /// <summary>
        /// Records inserted
        /// </summary>
        [XmlArray("WHSLicensePlateBuffer_List")]
        [XmlArrayItem(typeof(WHSLicensePlateBuffer), ElementName = "WHSLicensePlateBuffer")]
        public List<WHSLicensePlateBuffer> WHSLicensePlateBufferList { get; set; }
    }

    #endregion

    #region Update Result

    public class Update_Result {
        /// <summary>
        /// Record updated
        /// </summary>
        /// <remarks>Xsd = true</remarks>
        [XmlElement("WHSLicensePlateBuffer")]
        public WHSLicensePlateBuffer WHSLicensePlateBuffer { get; set; }
    }

    #endregion

    #region UpdateMultiple Result

    public class UpdateMultiple_Result {
        /// <summary>
        /// Records updated
        /// </summary>
        [XmlArray("WHSLicensePlateBuffer_List")]
        [XmlArrayItem(typeof(WHSLicensePlateBuffer), ElementName = "WHSLicensePlateBuffer")]
        public List<WHSLicensePlateBuffer> WHSLicensePlateBufferList { get; set; }
    }

    #endregion

    #region Delete Result

    /// <summary>
    /// Deleted is read from an inner Delete_Result element nested inside the outer one; when that
    /// element is absent, Deleted keeps its default of false.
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
        [XmlElement("WHSLicensePlateBuffer")]
        public WHSLicensePlateBuffer WHSLicensePlateBuffer { get; set; }
    }

    #endregion

    #region ReadMultiple Result

    /// <summary>
    /// The records arrive under an inner ReadMultiple_Result element inside the outer one, which
    /// serves as the array wrapper with one WHSLicensePlateBuffer child per record.
    /// </summary>
    public class ReadMultiple_Result {
        /// <summary>
        /// Records Read
        /// </summary>
        [XmlArray("ReadMultiple_Result")]
        [XmlArrayItem(typeof(WHSLicensePlateBuffer), ElementName = "WHSLicensePlateBuffer")]
        public List<WHSLicensePlateBuffer> WHSLicensePlateBufferList { get; set; }
    }

    #endregion
}
