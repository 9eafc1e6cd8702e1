/*
 * Holds the JSON body of the Business Central environments listing: a Value list of instance
 * records, each carrying tenant, application family, type, name, country code and service URLs,
 * filled by Newtonsoft deserialization in the login step.
 */
using System;
using System.Collections.Generic;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
    public class BusinessCentralEnvironmentsResponse
    {
        public List<BusinessCentralInstanceInfo> Value { get; set; }
    }
    public class BusinessCentralInstanceInfo
    {
        public string AadTenantId { get; set; }
        public string ApplicationFamily { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string CountryCode { get; set; }
        public string WebServiceUrl { get; set; }
        public string WebClientLoginUrl { get; set; }
    }
}
