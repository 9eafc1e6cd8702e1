/*
 * Gives async create, read, update and delete access to the WHSLicensePlateBuffer page. Each
 * method derives the page URL and the operation's action name from the same page name, fills the
 * matching typed request body, awaits the inherited CallWebService and returns a single field of
 * the reply. This class keeps no state between calls, and no call depends on another having run
 * first. The Multiple methods carry lists where the others carry one record.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsLicensePlateBuffer;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap
{
    public class WHSLicensePlateBufferService: NavWsService
    {
        /// <summary>
        /// The returned record is the one in the reply, not the argument; if Result is absent, this
        /// throws NullReferenceException.
        /// </summary>
        public async Task<WHSLicensePlateBuffer> Create(WHSLicensePlateBuffer record)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "Create");
            Create_RequestBody requestBody = new Create_RequestBody();
            requestBody.Params.WHSLicensePlateBuffer = record;
            Create_ResultBody result = await CallWebService<Create_RequestBody, Create_ResultBody>(url, actionUrl, requestBody);
            return result.Result.WHSLicensePlateBuffer;
        }
        public async Task<List<WHSLicensePlateBuffer>> CreateMultiple(List<WHSLicensePlateBuffer> list)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "CreateMultiple");
            CreateMultiple_RequestBody requestBody = new CreateMultiple_RequestBody();
            requestBody.Params.WHSLicensePlateBufferList = list;
            CreateMultiple_ResultBody result = await CallWebService<CreateMultiple_RequestBody, CreateMultiple_ResultBody>(url, actionUrl, requestBody);
            // Returns the list from the reply rather than the argument; Result is not
            // null-checked, so a missing Result throws.
            return result.Result.WHSLicensePlateBufferList;
        }
        public async Task<WHSLicensePlateBuffer> Update(WHSLicensePlateBuffer record)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "Update");
            Update_RequestBody requestBody = new Update_RequestBody();
            requestBody.Params.WHSLicensePlateBuffer = record;
            Update_ResultBody result = await CallWebService<Update_RequestBody, Update_ResultBody>(url, actionUrl, requestBody);
            return result.Result.WHSLicensePlateBuffer;
        }
        public async Task<List<WHSLicensePlateBuffer>> UpdateMultiple(List<WHSLicensePlateBuffer> list)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "UpdateMultiple");
            UpdateMultiple_RequestBody requestBody = new UpdateMultiple_RequestBody();
            // As elsewhere, this assignment dereferences Params and depends on the body type
            // creating it.
            requestBody.Params.WHSLicensePlateBufferList = list;
            UpdateMultiple_ResultBody result = await CallWebService<UpdateMultiple_RequestBody, UpdateMultiple_ResultBody>(url, actionUrl, requestBody);
            // A missing Result gives null here, while Update throws in the same case.
            return result.Result?.WHSLicensePlateBufferList;
        }

        public async Task<WHSLicensePlateBuffer> Read(Int32 entryNo)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "Read");
            Read_RequestBody requestBody = new Read_RequestBody();
            // The entry number is sent as ServerEntryNo; if the reply has no Result, the method
            // returns null rather than throwing.
            requestBody.Params.ServerEntryNo = entryNo;
            Read_ResultBody result = await CallWebService<Read_RequestBody, Read_ResultBody>(url, actionUrl, requestBody);
            return result.Result?.WHSLicensePlateBuffer;
        }
        /// <summary>
        /// pageSize and bookmarkKey are passed through unchanged, including their defaults of 0 and
        /// null; nothing is validated on this side.
        /// </summary>
        public async Task<List<WHSLicensePlateBuffer>> ReadMultiple(List<NavFilter> filters, int pageSize = 0, string bookmarkKey = null)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "ReadMultiple");
            ReadMultiple_RequestBody requestBody = new ReadMultiple_RequestBody();
            requestBody.Params.Filters = filters;
            requestBody.Params.SetSize = pageSize;
            requestBody.Params.BookmarkKey = bookmarkKey;
            ReadMultiple_ResultBody result = await CallWebService<ReadMultiple_RequestBody, ReadMultiple_ResultBody>(url, actionUrl, requestBody);
            // Can return null, so check before iterating.
            return result.Result?.WHSLicensePlateBufferList;
        }
        public async Task<Boolean> Delete(string key)
        {
            string url = GetPageUrl("WHSLicensePlateBuffer");
            string actionUrl = GetPageAction("WHSLicensePlateBuffer", "Delete");
            Delete_RequestBody requestBody = new Delete_RequestBody();
            requestBody.Params.Key = key;
            Delete_ResultBody result = await CallWebService<Delete_RequestBody, Delete_ResultBody>(url, actionUrl, requestBody);
            // Returns the Deleted flag from the reply; the key string is sent unmodified, and a
            // missing Result throws.
            return result.Result.Deleted;
        }
    }
}
