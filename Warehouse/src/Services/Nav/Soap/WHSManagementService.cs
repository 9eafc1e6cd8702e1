/*
 * Invokes operations of the WHSManagement codeunit: locking and unlocking documents, processing
 * read buffers, fetching option labels, printing options, available features and a compatibility
 * number, and printing document headers and lines. Each method builds the codeunit URL and the
 * action name, wraps its parameters in a typed request body and awaits the inherited
 * CallWebService. Methods that return only Task discard the reply and just wait for completion,
 * while the others return one field of it. The convenience overloads pack loose arguments into a
 * request object and delegate to the object overload, and the printing methods check
 * AppSettings.PrintingEnabled first and skip the call when it is false.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.WhsManagement;
using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap
{
    public class WHSManagementService: NavWsService
    {
        /// <summary>
        /// Nothing here catches an exception from the awaited call, so any exception reaches the
        /// caller; the reply body is ignored.
        /// </summary>
        public async Task LockUnlockDocument(LockUnlockDocument_Request data)
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "LockUnlockDocument");
            // data is placed into Params by reference, and nothing checks it for null.
            LockUnlockDocument_RequestBody requestBody = new LockUnlockDocument_RequestBody
            {
                Params = data
            };
            await CallWebService<LockUnlockDocument_RequestBody, LockUnlockDocument_ResultBody>(url, actionUrl, requestBody);
        }        
        /// <summary>
        /// Builds a LockUnlockDocument_Request from loose values and delegates, so both overloads
        /// send the same action; the integers are passed through without range checks, and action
        /// becomes LockUnlock.
        /// </summary>
        public async Task LockUnlockDocument(int type, string no, int activityType, int action)
        {
            LockUnlockDocument_Request data = new LockUnlockDocument_Request
            {
                Type = type,
                DocumentNo = no,
                ActivityType = activityType,
                LockUnlock = action
            };
            await LockUnlockDocument(data);
        }
        /// <summary>
        /// Uses the LockUnlockBasicDocument action, which is separate from LockUnlockDocument and
        /// has its own request type.
        /// </summary>
        public async Task LockUnlockBasicDocument(LockUnlockBasicDocument_Request data)
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "LockUnlockBasicDocument");
            LockUnlockBasicDocument_RequestBody requestBody = new LockUnlockBasicDocument_RequestBody
            {
                Params = data
            };
            await CallWebService<LockUnlockBasicDocument_RequestBody, LockUnlockBasicDocument_ResultBody>(url, actionUrl, requestBody);
        }        
        /// <summary>
        /// Follows the same pattern as the document overload, but uses Subtype instead of
        /// ActivityType and adds LocationCode; all five values go through unchecked.
        /// </summary>
        public async Task LockUnlockBasicDocument(int type, string no, int subtype, int action, string locationCode)
        {
            LockUnlockBasicDocument_Request data = new LockUnlockBasicDocument_Request
            {
                Type = type,
                DocumentNo = no,
                Subtype = subtype,
                LockUnlock = action,
                LocationCode = locationCode                
            };
            await LockUnlockBasicDocument(data);
        }
        /// <summary>
        /// Waits for completion only and reads nothing from the reply.
        /// </summary>
        public async Task ProcessReadBuffer(ProcessReadBuffer_Request data)
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "ProcessReadBuffer");
            ProcessReadBuffer_RequestBody requestBody = new ProcessReadBuffer_RequestBody
            {
                Params = data
            };
            await CallWebService<ProcessReadBuffer_RequestBody, ProcessReadBuffer_ResultBody>(url, actionUrl, requestBody);
        }
        /// <summary>
        /// Has the same shape as ProcessReadBuffer but targets the ProcessBasicReadBuffer action
        /// with its own request type.
        /// </summary>
        public async Task ProcessBasicReadBuffer(ProcessBasicReadBuffer_Request data)
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "ProcessBasicReadBuffer");
            ProcessBasicReadBuffer_RequestBody requestBody = new ProcessBasicReadBuffer_RequestBody
            {
                Params = data
            };
            await CallWebService<ProcessBasicReadBuffer_RequestBody, ProcessBasicReadBuffer_ResultBody>(url, actionUrl, requestBody);
        }
        /// <summary>
        /// Targets ProcessReadReclassBuffer; like the other buffer methods, it returns once the
        /// call finishes and exposes no result.
        /// </summary>
        public async Task ProcessReadReclassBuffer(ProcessReadReclassBuffer_Request data)
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "ProcessReadReclassBuffer");
            ProcessReadReclassBuffer_RequestBody requestBody = new ProcessReadReclassBuffer_RequestBody
            {
                Params = data
            };
            await CallWebService<ProcessReadReclassBuffer_RequestBody, ProcessReadReclassBuffer_ResultBody>(url, actionUrl, requestBody);
        }
        public async Task<string> GetOptionLabels()
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "GetOptionLabels");
            GetOptionLabels_RequestBody requestBody = new GetOptionLabels_RequestBody();
            GetOptionLabels_ResultBody result = await CallWebService<GetOptionLabels_RequestBody, GetOptionLabels_ResultBody>(url, actionUrl, requestBody);
            // The labels come back as one string and are returned unparsed; a reply without Result
            // throws NullReferenceException.
            return result.Result.OptionLabels;
        }
        public async Task<string> GetPrintingOptions()
        {
            // When printing is disabled, the method returns an empty string without contacting the
            // server, so callers get a string in both cases.
            if (!AppSettings.PrintingEnabled)
            {
                return "";
            }
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "GetPrintingOptions");
            GetPrintingOptions_RequestBody requestBody = new GetPrintingOptions_RequestBody();
            GetPrintingOptions_ResultBody result = await CallWebService<GetPrintingOptions_RequestBody, GetPrintingOptions_ResultBody>(url, actionUrl, requestBody);
            // JsonTxt is returned as received, without parsing.
            return result.Result.JsonTxt;
        }
        public async Task<string> GetAvailableFeatures()
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "GetAvailableFeatures");
            GetAvailableFeatures_RequestBody requestBody = new GetAvailableFeatures_RequestBody();
            GetAvailableFeatures_ResultBody result = await CallWebService<GetAvailableFeatures_RequestBody, GetAvailableFeatures_ResultBody>(url, actionUrl, requestBody);
            // Like GetPrintingOptions, it returns JsonTxt unparsed, but it has no PrintingEnabled
            // check and always calls the server.
            return result.Result.JsonTxt;
        }
        public async Task PrintDocumentHeader(int docType, int subtype, int activityType, string no, string selectedOption, int quantity)
        {
            // With printing disabled, the method completes at once and sends nothing, so callers
            // cannot tell a skipped print from a sent one.
            if (!AppSettings.PrintingEnabled)
            {
                return;
            }
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "PrintDocumentHeader");
            // The six arguments map one to one onto the request fields; quantity and the type
            // codes are not validated here.
            PrintDocumentHeader_RequestBody requestBody = new PrintDocumentHeader_RequestBody
            {
                Params = new PrintDocumentHeader_Request()
                {
                    DocType = docType, 
                    Subtype = subtype, 
                    ActivityType = activityType, 
                    No = no, 
                    SelectedOption = selectedOption, 
                    Quantity = quantity
                }
            };
            await CallWebService<PrintDocumentHeader_RequestBody, PrintDocumentHeader_ResultBody>(url, actionUrl, requestBody);
        }
        /// <summary>
        /// Differs from PrintDocumentHeader only by the lineNo field and the PrintDocumentLine
        /// action; the same PrintingEnabled check applies.
        /// </summary>
        public async Task PrintDocumentLine(int docType, int subtype, int activityType, string no, Int32 lineNo, string selectedOption, int quantity)
        {
            if (!AppSettings.PrintingEnabled)
            {
                return;
            }
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "PrintDocumentLine");
            PrintDocumentLine_RequestBody requestBody = new PrintDocumentLine_RequestBody
            {
                Params = new PrintDocumentLine_Request()
                {
                    DocType = docType,
                    Subtype = subtype,
                    ActivityType = activityType,
                    No = no,
                    LineNo = lineNo,
                    SelectedOption = selectedOption,
                    Quantity = quantity
                }
            };
            await CallWebService<PrintDocumentLine_RequestBody, PrintDocumentLine_ResultBody>(url, actionUrl, requestBody);
        }
        public async Task<int> GetServerCompatibilityVersion()
        {
            string url = GetCodeunitUrl("WHSManagement");
            string actionUrl = GetCodeunitAction("WHSManagement", "GetServerCompatibilityVersion");
            GetServerCompatibilityVersion_RequestBody requestBody = new GetServerCompatibilityVersion_RequestBody();
            GetServerCompatibilityVersion_ResultBody result = await CallWebService<GetServerCompatibilityVersion_RequestBody, GetServerCompatibilityVersion_ResultBody>(url, actionUrl, requestBody);
            // Returns the integer Version from the reply; a missing Result throws rather than
            // yielding a default.
            return result.Result.Version;
        }
    }
}
