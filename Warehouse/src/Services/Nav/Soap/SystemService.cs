/*
 * Asks the system service for its company list by sending an empty Companies request through the
 * inherited CallWebService and returning the strings in the reply.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Warehouse.Services.Nav.Soap.Base;
using Warehouse.Services.Nav.Soap.System;

namespace Warehouse.Services.Nav.Soap
{
    public class SystemService: NavWsService
    {
        public async Task<List<string>> GetCompanies()
        {
            string url = GetSystemServiceUrl();
            string actionUrl = GetSystemServiceAction("Companies");
            Companies_RequestBody requestBody = new Companies_RequestBody();
            Companies_ResultBody result = await CallWebService<Companies_RequestBody, Companies_ResultBody>(url, actionUrl, requestBody);
            // Result is not null-checked, so a reply without Result throws NullReferenceException.
            return result.Result.Companies;
        }
    }
}
