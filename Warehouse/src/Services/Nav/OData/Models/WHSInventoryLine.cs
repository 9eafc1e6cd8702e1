/*
 * Inventory journal line read from OData, with the verified quantity and, when allowed, the
 * expected one. Lines with a batch line number are keyed by journal template, batch, batch line,
 * lot and serial. All other lines are keyed by their server entry number.
 */
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models
{
    public class WHSInventoryLine : ISyncNavModel
    {
        public string LocationCode { get; set; }
        public string LicensePlateId { get; set; } = "";
        public string LicensePlateTypeCode { get; set; } = "";
        public string JournalTemplateName { get; set; }
        public string JournalBatchName { get; set; }
        public int LineNo { get; set; }
        public int BatchLineNo { get; set; }
        public string BinCode { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode { get; set; }
        public string Description { get; set; }
        public string LotNo { get; set; }
        public string SerialNo { get; set; }
        public string UnitOfMeasureCode { get; set; }
        public bool ShowExpected { get; set; }

        public decimal? _quantityExpected;

        public decimal? QuantityExpected
        {
            get
            {
                // While ShowExpected is off, the expected quantity reads as null. The stored value
                // is kept and comes back once ShowExpected is on.
                if (!this.ShowExpected)
                {
                    return null;
                }

                return _quantityExpected;
            }
            set => _quantityExpected = value;
        }

        public decimal QuantityVerified { get; set; }
        public int ServerEntryNo { get; set; }
        public string EntryNoGuid { get; set; }

        public bool IsContainer { get; set; }

        public string GetSingleNavId()
        {
            if (this.BatchLineNo != 0)
            {
                return $"{JournalTemplateName}_{JournalBatchName}_{BatchLineNo}_{LotNo}_{SerialNo}";
            }
            else
            {
                return $"{ServerEntryNo}";
            }
        }
    }
}
