/*
 * Bin record read from OData, keyed by location code and bin code joined with a colon. Its getters
 * fill gaps: Description falls back to Code, and all four activity flags read true for any bin
 * whose Advanced flag is off.
 */
using Realms;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSBin : ISyncNavModel
    {
        public string GetSingleNavId()
        {
            return LocationCode + ":" + Code;
        }

        public string LocationCode { get; set; }
        public string Code { get; set; }

        private string _description;
        public string Description
        {
            get => string.IsNullOrWhiteSpace(_description) ? Code : _description;
            set => _description = value;
        }

        public string ZoneCode { get; set; }
        public bool Advanced { get; set; }

        private bool _pick;
        /// <summary>
        /// Example: with Advanced false and _pick false, Pick is true. With Advanced true, Pick is
        /// just the stored value.
        /// </summary>
        public bool Pick { get => _pick || !Advanced; set => _pick = value; }

        private bool _putAway;
        public bool PutAway { get => _putAway || !Advanced; set => _putAway = value; }

        private bool _receive;
        public bool Receive { get => _receive || !Advanced; set => _receive = value; }

        private bool _ship;
        public bool Ship { get => _ship || !Advanced; set => _ship = value; }
    }
}
