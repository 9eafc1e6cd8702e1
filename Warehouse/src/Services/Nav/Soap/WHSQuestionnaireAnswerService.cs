/*
 * Exposes the WHSQuestionnaireAnswer page as async create, read, update and delete calls. For
 * every operation, the code computes the page URL and the action named after the operation, fills
 * a typed request body from the arguments, awaits the inherited CallWebService and returns one
 * field of the typed reply. The class holds no fields, so its methods are independent and can run
 * in any order.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsQuestionnnaireAnswers;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap
{
    public class WHSQuestionnaireAnswerService: NavWsService
    {
        /// <summary>
        /// Returns the record carried in the reply rather than the argument; a reply lacking Result
        /// throws NullReferenceException.
        /// </summary>
        public async Task<WHSQuestionnaireAnswer> Create(WHSQuestionnaireAnswer record)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "Create");
            Create_RequestBody requestBody = new Create_RequestBody();
            // Relies on Create_RequestBody initializing Params, since it is dereferenced
            // immediately.
            requestBody.Params.WHSQuestionnaireAnswer = record;
            Create_ResultBody result = await CallWebService<Create_RequestBody, Create_ResultBody>(url, actionUrl, requestBody);
            return result.Result.WHSQuestionnaireAnswer;
        }
        public async Task<List<WHSQuestionnaireAnswer>> CreateMultiple(List<WHSQuestionnaireAnswer> list)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "CreateMultiple");
            CreateMultiple_RequestBody requestBody = new CreateMultiple_RequestBody();
            requestBody.Params.WHSQuestionnaireAnswerList = list;
            CreateMultiple_ResultBody result = await CallWebService<CreateMultiple_RequestBody, CreateMultiple_ResultBody>(url, actionUrl, requestBody);
            // Result is not null-checked here, so a reply without Result throws instead of
            // returning null.
            return result.Result.WHSQuestionnaireAnswerList;
        }
        public async Task<WHSQuestionnaireAnswer> Update(WHSQuestionnaireAnswer record)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "Update");
            Update_RequestBody requestBody = new Update_RequestBody();
            requestBody.Params.WHSQuestionnaireAnswer = record;
            Update_ResultBody result = await CallWebService<Update_RequestBody, Update_ResultBody>(url, actionUrl, requestBody);
            // Update behaves like Create on a missing Result: it throws.
            return result.Result.WHSQuestionnaireAnswer;
        }
        /// <summary>
        /// Sends the whole list in one request through the UpdateMultiple action.
        /// </summary>
        public async Task<List<WHSQuestionnaireAnswer>> UpdateMultiple(List<WHSQuestionnaireAnswer> list)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "UpdateMultiple");
            UpdateMultiple_RequestBody requestBody = new UpdateMultiple_RequestBody();
            requestBody.Params.WHSQuestionnaireAnswerList = list;
            UpdateMultiple_ResultBody result = await CallWebService<UpdateMultiple_RequestBody, UpdateMultiple_ResultBody>(url, actionUrl, requestBody);
            // The ?. makes a missing Result return null, but it does not protect against result
            // itself being null.
            return result.Result?.WHSQuestionnaireAnswerList;
        }

        public async Task<WHSQuestionnaireAnswer> Read(Int32 entryNo)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "Read");
            Read_RequestBody requestBody = new Read_RequestBody();
            // entryNo is sent as ServerEntryNo, and null is returned when the reply has no Result.
            requestBody.Params.ServerEntryNo = entryNo;
            Read_ResultBody result = await CallWebService<Read_RequestBody, Read_ResultBody>(url, actionUrl, requestBody);
            return result.Result?.WHSQuestionnaireAnswer;
        }
        /// <summary>
        /// All three arguments are forwarded unchecked; calling with only filters sends SetSize 0
        /// and a null BookmarkKey.
        /// </summary>
        public async Task<List<WHSQuestionnaireAnswer>> ReadMultiple(List<NavFilter> filters, int pageSize = 0, string bookmarkKey = null)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "ReadMultiple");
            ReadMultiple_RequestBody requestBody = new ReadMultiple_RequestBody();
            requestBody.Params.Filters = filters;
            requestBody.Params.SetSize = pageSize;
            requestBody.Params.BookmarkKey = bookmarkKey;
            ReadMultiple_ResultBody result = await CallWebService<ReadMultiple_RequestBody, ReadMultiple_ResultBody>(url, actionUrl, requestBody);
            // May be null, so callers need to check before enumerating the answers.
            return result.Result?.WHSQuestionnaireAnswerList;
        }
        /// <summary>
        /// Deletes by the string key and returns the reply's Deleted flag; a missing Result throws
        /// NullReferenceException.
        /// </summary>
        public async Task<Boolean> Delete(string key)
        {
            string url = GetPageUrl("WHSQuestionnaireAnswer");
            string actionUrl = GetPageAction("WHSQuestionnaireAnswer", "Delete");
            Delete_RequestBody requestBody = new Delete_RequestBody();
            requestBody.Params.Key = key;
            Delete_ResultBody result = await CallWebService<Delete_RequestBody, Delete_ResultBody>(url, actionUrl, requestBody);
            return result.Result.Deleted;
        }
    }
}
