/*
 * Defines the XmlSerializer contracts for the WHSReadBuffer SOAP page, with one request body and
 * one result body per operation, each wrapping a Params or Result object. Every body puts its
 * single child element in the urn:microsoft-dynamics-schemas/page/whsreadbuffer namespace. That
 * child is named after the operation, with _Result appended on replies. Request bodies create
 * Params in their constructor so WHSReadBufferService can fill fields at once. Result bodies leave
 * Result null until deserialization finds the element, so a missing reply element shows up as a
 * null Result.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Warehouse.Services.Nav.Soap.Base;

namespace Warehouse.Services.Nav.Soap.WhsReadBuffer
{
    /*******************************************************
     * Create 
     *******************************************************/
    public class Create_RequestBody
    {
        [XmlElement("Create", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Create_Request Params { get; set; }
        public Create_RequestBody() { Params = new Create_Request(); }
    }
    public class Create_Request
    {
        /// <summary>
        /// The record is written as a WHSReadBuffer element, so a single create sends
        /// Create/WHSReadBuffer with the record's fields as children.
        /// </summary>
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    public class Create_ResultBody
    {
        [XmlElement("Create_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Create_Result Result { get; set; }
    }
    public class Create_Result
    {
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    /*******************************************************
     * CreateMultiple 
     *******************************************************/
    public class CreateMultiple_RequestBody
    {
        [XmlElement("CreateMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public CreateMultiple_Request Params { get; set; }
        public CreateMultiple_RequestBody() { Params = new CreateMultiple_Request(); }
    }
    public class CreateMultiple_Request
    {
        /// <summary>
        /// XmlArray adds a WHSReadBuffer_List wrapper and XmlArrayItem names each entry. A list of
        /// two records becomes WHSReadBuffer_List containing two WHSReadBuffer elements, and a null
        /// list writes no wrapper at all.
        /// </summary>
        [XmlArray("WHSReadBuffer_List")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName = "WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }

    public class CreateMultiple_ResultBody
    {
        [XmlElement("CreateMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public CreateMultiple_Result Result { get; set; }
    }
    public class CreateMultiple_Result
    {
        /// <summary>
        /// Replies are read with the same wrapper and item names, so the returned list has one
        /// entry per WHSReadBuffer element inside WHSReadBuffer_List.
        /// </summary>
        [XmlArray("WHSReadBuffer_List")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName = "WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }

    /*******************************************************
     * Delete 
     *******************************************************/
    public class Delete_RequestBody
    {
        [XmlElement("Delete", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Delete_Request Params { get; set; }
        public Delete_RequestBody() { Params = new Delete_Request(); }
    }
    public class Delete_Request
    {
        /// <summary>
        /// Delete identifies the record by its string Key, not by ServerEntryNo.
        /// </summary>
        [XmlElement("Key")]
        public string Key { get; set; }
    }

    public class Delete_ResultBody
    {
        [XmlElement("Delete_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Delete_Result Result { get; set; }
    }
    public class Delete_Result
    {
        /// <summary>
        /// The reply nests a second Delete_Result element holding the boolean inside the outer
        /// Delete_Result, so the path read is Delete_Result/Delete_Result.
        /// </summary>
        [XmlElement("Delete_Result")]
        public bool Deleted { get; set; }
    }

    /*******************************************************
     * Read 
     *******************************************************/
    public class Read_RequestBody
    {
        [XmlElement("Read", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Read_Request Params { get; set; }
        public Read_RequestBody() { Params = new Read_Request(); }
    }
    public class Read_Request
    {
        /// <summary>
        /// Without an XmlElement attribute the element takes the property name, so Read sends a
        /// ServerEntryNo element holding the integer.
        /// </summary>
        public int ServerEntryNo { get; set; }
    }

    public class Read_ResultBody
    {
        [XmlElement("Read_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Read_Result Result { get; set; }
    }
    public class Read_Result
    {
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    /*******************************************************
    * ReadMultiple 
    *******************************************************/
    public class ReadMultiple_RequestBody
    {
        [XmlElement("ReadMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public ReadMultiple_Request Params { get; set; }
        public ReadMultiple_RequestBody() { Params = new ReadMultiple_Request(); }
    }
    public class ReadMultiple_Request
    {
        /// <summary>
        /// XmlElement on a list writes each filter as its own repeated filter element with no
        /// wrapper. Two filters give two filter siblings, and an empty or null list gives none.
        /// </summary>
        [XmlElement("filter")]
        public List<NavFilter> Filters { get; set; }
        [XmlElement("bookmarkKey")]
        public string BookmarkKey { get; set; }
        /// <summary>
        /// SetSize is an int, so a setSize element is always written, carrying 0 when the caller
        /// keeps the default page size.
        /// </summary>
        [XmlElement("setSize")]
        public int SetSize { get; set; }
    }

    public class ReadMultiple_ResultBody
    {
        [XmlElement("ReadMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public ReadMultiple_Result Result { get; set; }
    }
    public class ReadMultiple_Result
    {
        /// <summary>
        /// Here the array wrapper shares its name with the outer element, so records are read from
        /// ReadMultiple_Result/ReadMultiple_Result/WHSReadBuffer. If no wrapper arrives, the list
        /// stays null.
        /// </summary>
        [XmlArray("ReadMultiple_Result")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName = "WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }

    /*******************************************************
     * Update 
     *******************************************************/
    public class Update_RequestBody
    {
        [XmlElement("Update", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Update_Request Params { get; set; }
        public Update_RequestBody() { Params = new Update_Request(); }
    }
    public class Update_Request
    {
        /// <summary>
        /// Update sends the whole record in one WHSReadBuffer element, like Create.
        /// </summary>
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    public class Update_ResultBody
    {
        [XmlElement("Update_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public Update_Result Result { get; set; }
    }
    public class Update_Result
    {
        [XmlElement("WHSReadBuffer")]
        public WHSReadBuffer WHSReadBuffer { get; set; }
    }

    /*******************************************************
     * UpdateMultiple 
     *******************************************************/
    public class UpdateMultiple_RequestBody
    {
        [XmlElement("UpdateMultiple", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public UpdateMultiple_Request Params { get; set; }
        public UpdateMultiple_RequestBody() { Params = new UpdateMultiple_Request(); }
    }
    public class UpdateMultiple_Request
    {
        /// <summary>
        /// This uses the same wrapper and item names as CreateMultiple, so both batch operations
        /// exchange lists in the same shape.
        /// </summary>
        [XmlArray("WHSReadBuffer_List")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName = "WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }

    public class UpdateMultiple_ResultBody
    {
        [XmlElement("UpdateMultiple_Result", Namespace = "urn:microsoft-dynamics-schemas/page/whsreadbuffer")]
        public UpdateMultiple_Result Result { get; set; }
    }
    public class UpdateMultiple_Result
    {
        [XmlArray("WHSReadBuffer_List")]
        [XmlArrayItem(typeof(WHSReadBuffer), ElementName = "WHSReadBuffer")]
        public List<WHSReadBuffer> WHSReadBufferList { get; set; }
    }
}
