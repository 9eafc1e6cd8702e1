/*
 * Wraps the WHSReadBuffer web-service page with one async method for each page operation: Create,
 * CreateMultiple, Update, UpdateMultiple, Read, ReadMultiple and Delete. Every method takes the
 * same path. It asks the inherited GetPageUrl and GetPageAction for the page address and the
 * operation's action, and fills the Params of a new request body from the WhsReadBuffer namespace.
 * It then sends the body through CallWebService with the matching result body type and unwraps the
 * record, list or flag from the reply. The class keeps no fields of its own, so calls do not
 * depend on each other's order.
 */
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReadBuffer;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace Warehouse.Services.Nav.Soap
{
    public class WHSReadBufferService : NavWsService
    {
        public async Task<WhsReadBuffer.WHSReadBuffer> Create(WhsReadBuffer.WHSReadBuffer record)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "Create");
            var @params = new Create_RequestBody();
            // Params already exists because the request body's constructor creates it, so the
            // record can be assigned without a null check.
            @params.Params.WHSReadBuffer = record;
            var response = await CallWebService<Create_RequestBody, Create_ResultBody>(url, action, @params);
            // Result is read without a null check, so a reply lacking a Create_Result element
            // throws here instead of returning null; the record returned is the one taken from the
            // reply, not the argument.
            return response.Result.WHSReadBuffer;
        }

        public async Task<List<WhsReadBuffer.WHSReadBuffer>> CreateMultiple(List<WhsReadBuffer.WHSReadBuffer> list)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "CreateMultiple");
            var @params = new CreateMultiple_RequestBody();
            @params.Params.WHSReadBufferList = list;
            var response = await CallWebService<CreateMultiple_RequestBody, CreateMultiple_ResultBody>(url, action, @params);
            return response.Result.WHSReadBufferList;
        }

        public async Task<WhsReadBuffer.WHSReadBuffer> Update(WhsReadBuffer.WHSReadBuffer record)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "Update");
            var @params = new Update_RequestBody();
            @params.Params.WHSReadBuffer = record;
            var response = await CallWebService<Update_RequestBody, Update_ResultBody>(url, action, @params);
            return response.Result.WHSReadBuffer;
        }

        public async Task<List<WhsReadBuffer.WHSReadBuffer>> UpdateMultiple(List<WhsReadBuffer.WHSReadBuffer> list)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "UpdateMultiple");
            var @params = new UpdateMultiple_RequestBody();
            @params.Params.WHSReadBufferList = list;
            var response = await CallWebService<UpdateMultiple_RequestBody, UpdateMultiple_ResultBody>(url, action, @params);
            // The null-conditional read makes this return null when the reply has no
            // UpdateMultiple_Result element.
            return response.Result?.WHSReadBufferList;
        }

        public async Task<WhsReadBuffer.WHSReadBuffer> Read(int entryNo)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "Read");
            var @params = new Read_RequestBody();
            // Read looks a record up by its integer server entry number, while Delete below takes
            // the string Key.
            @params.Params.ServerEntryNo = entryNo;
            var response = await CallWebService<Read_RequestBody, Read_ResultBody>(url, action, @params);
            return response.Result?.WHSReadBuffer;
        }

        public async Task<List<WhsReadBuffer.WHSReadBuffer>> ReadMultiple(List<NavFilter> filters, int pageSize = 0, string bookmarkKey = null)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "ReadMultiple");
            var @params = new ReadMultiple_RequestBody();
            @params.Params.Filters = filters;
            // With the defaults, setSize is sent as 0, and because XmlSerializer leaves out a null
            // string, no bookmarkKey element is written.
            @params.Params.SetSize = pageSize;
            @params.Params.BookmarkKey = bookmarkKey;
            var response = await CallWebService<ReadMultiple_RequestBody, ReadMultiple_ResultBody>(url, action, @params);
            return response.Result?.WHSReadBufferList;
        }

        public async Task<bool> Delete(string key)
        {
            var url = GetPageUrl("WHSReadBuffer");
            var action = GetPageAction("WHSReadBuffer", "Delete");
            var @params = new Delete_RequestBody();
            @params.Params.Key = key;
            var response = await CallWebService<Delete_RequestBody, Delete_ResultBody>(url, action, @params);
            return response.Result.Deleted;
        }
    }
}
