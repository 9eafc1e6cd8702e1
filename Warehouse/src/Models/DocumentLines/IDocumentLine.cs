using System;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;
using Xamarin.Forms;

namespace Warehouse.Models.DocumentLines
{
    public interface IDocumentLine : ISyncLocalModel
    {
        // Root properties

        // Document id, Work Order No, Purchase Order No, etc
        string No { get; set; } 
        // Item line number 
        int LineNo { get; set; }
        
        string ItemNo { get; set; }
        
        string VariantCode { get; set; }
        
        string Description { get; set; }
        
        string ExtraInfo { get; set; }
        
        decimal QtyOutstanding { get; set; }
        
        decimal QtyOutstandingBase { get; set; }
       
        decimal QtyPerUnitOfMeasure { get; set; }
        
        decimal MaxQuantity { get; set; }
        
        string UnitOfMeasureCode { get; set; }
        
        string BaseUnitOfMeasureCode { get; set; }

        int Sorting { get; set; }
        
        string LocationCode { get; set; }
       
        string LotNo { get; set; }
        
        string SerialNo { get; set; }

        bool LockedLotNo { get; set; }

        bool LockedSerialNo { get; set; }

        WarehouseDocType DocType { get; }

        int IntDocType { get; set; }
        
        string BinCode { get; set; }

        string SelectedBinCode { get; set; }

        decimal SelectedQuantity { get; set; }
        
        decimal SelectedQuantityBase { get; set; }

        bool UsingBaseUnitOfMeasure { get; set; }

        bool Completed { get; set; }

        bool HasSublines { get; set; }

        string ActionType { get; set; }

        string ParentLineId { get; set; }

        int SublineNo { get; set; }
        
        bool IsSubline { get; }
        
        /// <summary>
        /// True if item needs to specify Lot or Serial numbers
        /// </summary>
        bool HasTracking { get; }

        /// <summary>
        /// Expiration date of the selected serial or lot number, if item tracks it, otherwise will be null
        /// </summary>
        DateTimeOffset? ExpirationDate { get; set; }

        /// <summary>
        /// Line can be associated to questionnaires to validate the process
        /// </summary>
        string QuestionnaireCode { get; set; }

        /// <summary>
        /// Status of the questionnaires associated to the line
        /// Null if no questionnaires are associated
        /// </summary>
        QuestionnaireStatus QuestionnaireStatus { get; set; }
        
        /// <summary>
        /// True if line item contains the details of a container
        /// </summary>
        bool IsContainer { get; set; }
        
        /// <summary>
        /// True if line item has content(subline) details
        /// </summary>
        bool HasContents { get; set; }
        
        /// <summary>
        /// True if line item is included in a container
        /// </summary>
        bool IncludedInContainer { get; set; }

        string SelectedLicensePlateId { get; set; }
        
        bool CanBeDeleted { get; }

        void UpdateQuestionnaireStatus(bool onlyIfUnknown = false);
        
        /// <summary>
        /// The comparison is inclusive, so exactly one unit of headroom gives true. With MaxQuantity
        /// 10 and SelectedQuantity 9, 1 &gt;= 1 is true; at 9.5 the headroom is 0.5, so it is false.
        /// </summary>
        bool CanAddExtraUnit => (MaxQuantity - SelectedQuantity) >= Decimal.One;
        
        /// <summary>
        /// Reads colours from Application.Current resources, so it needs a running app and all
        /// three keys defined as Color values. A missing key or a non-Color value throws instead of
        /// falling back.
        /// </summary>
        public Color StatusColor
        {
            get
            {
                // Nothing selected yet always shows the default colour, even when QtyOutstanding
                // is also zero.
                if (SelectedQuantity == Decimal.Zero)
                    return (Color) Application.Current.Resources["DefaultQuantityLabelColor"];
                
                // Only an exact match with QtyOutstanding counts as completed. Less or more both
                // show the warning colour. The base-unit quantities are not used here.
                return SelectedQuantity == QtyOutstanding
                    ? (Color) Application.Current.Resources["CompletedQuantityLabelColor"]
                    : (Color) Application.Current.Resources["WarningQuantityLabelColor"];
            }
        }
    }
}
