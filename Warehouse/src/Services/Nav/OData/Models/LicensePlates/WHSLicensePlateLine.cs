using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Services.Nav.Base;

namespace Warehouse.Services.Nav.OData.Models.LicensePlates
{
    /// <summary>
    /// Each line stands for a whole plate, so quantities are fixed at 1 and unit, variant and lot
    /// are empty.
    /// </summary>
    public class WHSLicensePlateLine : ISyncNavModel
    {
        public string No { get; set; }
        public string ItemNo { get; set; }
        public string VariantCode => "";
        public string Description { get; set; }
        public decimal QtyOutstanding => 1;
        public decimal QtyOutstandingBase => 1;
        public decimal QtyPerUnitOfMeasure => 1;
        public string UnitOfMeasureCode => "";
        public string BaseUnitOfMeasureCode => "";
        public string LocationCode { get; set; }
        public string BinCode { get; set; }
        public string SelectedBinCode => BinCode;
        public string LotNo => "";
        public string SerialNo { get; set; }
        /// <summary>
        /// A plate counts as selected, with quantity 1, once a bin is set, and a plate that is
        /// taken from the start (it needs no bin, as when it was added); this also drives
        /// Completed.
        /// </summary>
        public decimal SelectedQuantity => !string.IsNullOrEmpty(BinCode) || ActionType == App.OptionLabels.Take ? 1 : 0;
        public decimal SelectedQuantityBase => SelectedQuantity;
        public bool Completed => SelectedQuantity > 0;
        public int IntDocType { get; set; }
        /// <summary>
        /// The action is derived from the document type, so IntDocType must hold a valid
        /// WarehouseDocType value.
        /// </summary>
        public string ActionType => LicensePlateHelper.GetDefaultActionForDocType((WarehouseDocType)IntDocType);
        public bool IsContainer => true;
        public string EntryNoGuid { get; set; }
        public int ServerEntryNo { get; set; }
        public bool HasContents { get; set; }

        public string GetSingleNavId()
        {
            // Identified only by EntryNoGuid; a null GUID gives a null sync id.
            return EntryNoGuid;
        }
    }
}
