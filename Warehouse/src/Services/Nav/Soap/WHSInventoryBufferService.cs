/*
 * Wraps the WHSInventoryBuffer page's create, read, update and delete operations as async calls.
 * Every method follows one path: it builds the page URL and the action name for its operation,
 * fills a typed request body, hands all three to the inherited CallWebService and unwraps one
 * field of the typed result. No state is kept between calls, so the methods can be called in any
 * order. Single-record methods send one record, and the Multiple variants send or return a list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsInventoryBuffer;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap
{
    public class WHSInventoryBufferService: NavWsService
    {
        /// <summary>
        /// Returns the record from the server's reply, not the instance passed in; if the reply has
        /// no Result, this throws NullReferenceException.
        /// </summary>
        public async Task<WHSInventoryBuffer> Create(WHSInventoryBuffer record)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "Create");
            Create_RequestBody requestBody = new Create_RequestBody();
            // Params is used straight after construction, so this relies on Create_RequestBody
            // creating it.
            requestBody.Params.WHSInventoryBuffer = record;
            Create_ResultBody result = await CallWebService<Create_RequestBody, Create_ResultBody>(url, actionUrl, requestBody);
            return result.Result.WHSInventoryBuffer;
        }
        public async Task<List<WHSInventoryBuffer>> CreateMultiple(List<WHSInventoryBuffer> list)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "CreateMultiple");
            CreateMultiple_RequestBody requestBody = new CreateMultiple_RequestBody();
            requestBody.Params.WHSInventoryBufferList = list;
            CreateMultiple_ResultBody result = await CallWebService<CreateMultiple_RequestBody, CreateMultiple_ResultBody>(url, actionUrl, requestBody);
            return result.Result.WHSInventoryBufferList;
        }
        public async Task<WHSInventoryBuffer> Update(WHSInventoryBuffer record)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "Update");
            Update_RequestBody requestBody = new Update_RequestBody();
            requestBody.Params.WHSInventoryBuffer = record;
            Update_ResultBody result = await CallWebService<Update_RequestBody, Update_ResultBody>(url, actionUrl, requestBody);
            return result.Result.WHSInventoryBuffer;
        }
        public async Task<List<WHSInventoryBuffer>> UpdateMultiple(List<WHSInventoryBuffer> list)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "UpdateMultiple");
            UpdateMultiple_RequestBody requestBody = new UpdateMultiple_RequestBody();
            requestBody.Params.WHSInventoryBufferList = list;
            UpdateMultiple_ResultBody result = await CallWebService<UpdateMultiple_RequestBody, UpdateMultiple_ResultBody>(url, actionUrl, requestBody);
            // Unlike Update and CreateMultiple, a missing Result yields null here instead of
            // throwing; the ?. does not guard against result itself being null.
            return result.Result?.WHSInventoryBufferList;
        }

        public async Task<WHSInventoryBuffer> Read(Int32 entryNo)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "Read");
            Read_RequestBody requestBody = new Read_RequestBody();
            // The integer key is sent as ServerEntryNo, and Read returns null when the reply
            // carries no Result.
            requestBody.Params.ServerEntryNo = entryNo;
            Read_ResultBody result = await CallWebService<Read_RequestBody, Read_ResultBody>(url, actionUrl, requestBody);
            return result.Result?.WHSInventoryBuffer;
        }
        /// <summary>
        /// Filters, pageSize and bookmarkKey are copied into the request unchecked, so the defaults
        /// of 0 and null, or a negative size, reach the server as given.
        /// </summary>
        public async Task<List<WHSInventoryBuffer>> ReadMultiple(List<NavFilter> filters, int pageSize = 0, string bookmarkKey = null)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "ReadMultiple");
            ReadMultiple_RequestBody requestBody = new ReadMultiple_RequestBody();
            requestBody.Params.Filters = filters;
            requestBody.Params.SetSize = pageSize;
            requestBody.Params.BookmarkKey = bookmarkKey;
            ReadMultiple_ResultBody result = await CallWebService<ReadMultiple_RequestBody, ReadMultiple_ResultBody>(url, actionUrl, requestBody);
            // Returns null when the reply has no Result, so callers must check for null before
            // iterating.
            return result.Result?.WHSInventoryBufferList;
        }
        public async Task<Boolean> Delete(string key)
        {
            string url = GetPageUrl("WHSInventoryBuffer");
            string actionUrl = GetPageAction("WHSInventoryBuffer", "Delete");
            Delete_RequestBody requestBody = new Delete_RequestBody();
            requestBody.Params.Key = key;
            Delete_ResultBody result = await CallWebService<Delete_RequestBody, Delete_ResultBody>(url, actionUrl, requestBody);
            // Returns the server's Deleted flag; a reply without Result throws rather than
            // returning false.
            return result.Result.Deleted;
        }
    }
}
