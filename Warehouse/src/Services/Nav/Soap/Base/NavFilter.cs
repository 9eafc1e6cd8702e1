using System.Xml.Serialization;

namespace Warehouse.Services.Nav.Soap.Base {
    /// <summary>
    /// Field holds the field name and Criteria holds the filter expression applied to it.
    /// </summary>
    public class NavFilter {
        /// <summary>
        /// Field to Filter.
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// OData string filter.
        /// </summary>
        public string Criteria { get; set; }
    }
}
