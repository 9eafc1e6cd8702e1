/*
 * Gives async access to the WHSReclassBuffer web-service page and matches the read-buffer service
 * operation for operation, but uses the request and result bodies of the WhsReclassBuffer
 * namespace. Each method resolves the page URL and the operation's SOAP action through the
 * inherited GetPageUrl and GetPageAction, and puts its argument into the Params of a new request
 * body. It sends that body through CallWebService and returns the record, list or deleted flag
 * found in the result. No state is kept between calls.
 */
using System.Threading.Tasks;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsReclassBuffer;
using System;
using System.Collections.Generic;

namespace Warehouse.Services.Nav.Soap
{
    public class WHSReclassBufferService : NavWsService
    {
        public async Task<WhsReclassBuffer.WHSReclassBuffer> Create(WhsReclassBuffer.WHSReclassBuffer record)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "Create");
            var @params = new Create_RequestBody();
            // The request body's constructor has already created Params, so only the record needs
            // to be set.
            @params.Params.WHSReclassBuffer = record;
            var response = await CallWebService<Create_RequestBody, Create_ResultBody>(url, action, @params);
            // Result is dereferenced directly, so a reply without a Create_Result element surfaces
            // as a NullReferenceException rather than a null record.
            return response.Result.WHSReclassBuffer;
        }

        public async Task<List<WhsReclassBuffer.WHSReclassBuffer>> CreateMultiple(List<WhsReclassBuffer.WHSReclassBuffer> list)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "CreateMultiple");
            var @params = new CreateMultiple_RequestBody();
            @params.Params.WHSReclassBufferList = list;
            var response = await CallWebService<CreateMultiple_RequestBody, CreateMultiple_ResultBody>(url, action, @params);
            return response.Result.WHSReclassBufferList;
        }

        public async Task<WhsReclassBuffer.WHSReclassBuffer> Update(WhsReclassBuffer.WHSReclassBuffer record)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "Update");
            var @params = new Update_RequestBody();
            @params.Params.WHSReclassBuffer = record;
            var response = await CallWebService<Update_RequestBody, Update_ResultBody>(url, action, @params);
            return response.Result.WHSReclassBuffer;
        }

        public async Task<List<WhsReclassBuffer.WHSReclassBuffer>> UpdateMultiple(List<WhsReclassBuffer.WHSReclassBuffer> list)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "UpdateMultiple");
            var @params = new UpdateMultiple_RequestBody();
            @params.Params.WHSReclassBufferList = list;
            var response = await CallWebService<UpdateMultiple_RequestBody, UpdateMultiple_ResultBody>(url, action, @params);
            // Result is read without a null check here, as in Create, CreateMultiple and Update.
            return response.Result.WHSReclassBufferList;
        }

        public async Task<WhsReclassBuffer.WHSReclassBuffer> Read(int entryNo)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "Read");
            var @params = new Read_RequestBody();
            @params.Params.ServerEntryNo = entryNo;
            var response = await CallWebService<Read_RequestBody, Read_ResultBody>(url, action, @params);
            // A missing Read_Result element gives null here instead of an exception.
            return response.Result?.WHSReclassBuffer;
        }

        public async Task<List<WhsReclassBuffer.WHSReclassBuffer>> ReadMultiple(List<NavFilter> filters, int pageSize = 0, string bookmarkKey = null)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "ReadMultiple");
            var @params = new ReadMultiple_RequestBody();
            @params.Params.Filters = filters;
            // pageSize is copied into setSize unchanged. The default of 0 is sent as a 0 element,
            // while a null bookmarkKey leaves that element out.
            @params.Params.SetSize = pageSize;
            @params.Params.BookmarkKey = bookmarkKey;
            var response = await CallWebService<ReadMultiple_RequestBody, ReadMultiple_ResultBody>(url, action, @params);
            return response.Result?.WHSReclassBufferList;
        }

        public async Task<bool> Delete(string key)
        {
            var url = GetPageUrl("WHSReclassBuffer");
            var action = GetPageAction("WHSReclassBuffer", "Delete");
            var @params = new Delete_RequestBody();
            @params.Params.Key = key;
            var response = await CallWebService<Delete_RequestBody, Delete_ResultBody>(url, action, @params);
            // Deleted is read from the inner Delete_Result element nested in the outer one, as
            // mapped in Delete_Result; Result itself is not null-checked.
            return response.Result.Deleted;
        }
    }
}
