/*
 * Stores one put-away document line as a Realm object, saving each field under an explicit mapped
 * name and exposing enum and quantity values through ignored wrapper properties over stored ints
 * and decimals. The quantity to handle is kept as two linked stored values, one in the line's unit
 * of measure and one in the base unit, and setting either through its wrapper recomputes the
 * other. The OnPropertyChanged override turns changes of stored fields into notifications for the
 * wrappers that read them, so bindings on the wrappers refresh. Questionnaire status updates are
 * passed to a newly created document line helper.
 */
using System;
using Warehouse.Helpers;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.Questionnaires;
using Warehouse.Services.Sync;

namespace Warehouse.Models.DocumentLines {
  public class PutAwayLine : Realms.RealmObject, IDocumentLine, ISyncLocalModel{
    [Realms.PrimaryKey]
    [Realms.MapTo("Id")]
    public string Id { get; set; }

    [Realms.Indexed]
    [Realms.MapTo("No")]
    public string No { get; set; }

    /// <summary>
    /// The document type is stored as an int and cast back on read; unlike QuestionnaireStatus,
    /// this cast does not check IsValid.
    /// </summary>
    [Realms.Ignored]
    public WarehouseDocType DocType { get { return (WarehouseDocType)IntDocType; } }

    [Realms.MapTo("IntDocType")]
    public int IntDocType { get; set; }

    [Realms.MapTo("QuestionnaireCode")]
    public string QuestionnaireCode { get; set; }

    /// <summary>
    /// Returns Unknown instead of the stored int when IsValid is false, which for a Realm object
    /// means it was deleted or its realm closed. The setter skips both the write and the
    /// notification when the value is unchanged.
    /// </summary>
    [Realms.Ignored]
    public Questionnaires.QuestionnaireStatus QuestionnaireStatus {
      get { return IsValid ? (Questionnaires.QuestionnaireStatus)IntQuestionnaireStatus : Questionnaires.QuestionnaireStatus.Unknown; }
      set {
        if (QuestionnaireStatus == value) { return; }
        IntQuestionnaireStatus = (int)value;
        OnPropertyChanged(nameof(QuestionnaireStatus));
      }
    }

    [Realms.MapTo("IntQuestionnaireStatus")]
    public int IntQuestionnaireStatus { get; set; }

    [Realms.MapTo("LineNo")]
    public int LineNo { get; set; }

    [Realms.MapTo("SourceNo")]
    public string SourceNo { get; set; }

    [Realms.MapTo("LocationCode")]
    public string LocationCode { get; set; }


    [Realms.MapTo("HasSublines")]
    public bool HasSublines { get; set; }

    [Realms.Indexed]
    [Realms.MapTo("BinCode")]
    public string BinCode { get; set; }

    [Realms.MapTo("SelectedBinCode")]
    public string SelectedBinCode { get; set; }

    [Realms.MapTo("ZoneCode")]
    public string ZoneCode { get; set; }

    [Realms.MapTo("ShelfNo")]
    public string ShelfNo { get; set; }

    [Realms.Indexed]
    [Realms.MapTo("ItemNo")]
    public string ItemNo { get; set; }

    [Realms.MapTo("VariantCode")]
    public string VariantCode { get; set; } = "";

    [Realms.MapTo("Quantity")]
    public decimal Quantity { get; set; }

    [Realms.MapTo("UnitOfMeasureCode")]
    public string UnitOfMeasureCode { get; set; }

    [Realms.MapTo("BaseUnitOfMeasureCode")]
    public string BaseUnitOfMeasureCode { get; set; }

    [Realms.MapTo("QtyPerUnitOfMeasure")]
    public decimal QtyPerUnitOfMeasure { get; set; }

    [Realms.MapTo("MaxQuantity")]
    public decimal MaxQuantity { get; set; }

    [Realms.MapTo("Description")]
    public string Description { get; set; }

    [Realms.MapTo("ExtraInfo")]
    public string ExtraInfo { get; set; }

    [Realms.MapTo("Sorting")]
    public int Sorting { get; set; }
    
    [Realms.MapTo("QtyOutstanding")]
    public decimal QtyOutstanding { get; set; }
    
    [Realms.MapTo("QtyOutstandingBase")]
    public decimal QtyOutstandingBase { get; set; }

    [Realms.MapTo("UsingBaseUnitOfMeasure")]
    public bool UsingBaseUnitOfMeasure { get; set; }
    
    /// <summary>
    /// SelectedQuantity and SelectedQuantityBase are aliases for QtyToHandle and QtyToHandleBase,
    /// so setting them runs the same unit conversion.
    /// </summary>
    [Realms.Ignored]
    public decimal SelectedQuantity { get { return QtyToHandle; } 
      set {
        if (decimal.Equals(SelectedQuantity, value)) { return; }
        QtyToHandle = value;
        OnPropertyChanged(nameof(SelectedQuantity));
      }
    }

    [Realms.Ignored]
    public decimal SelectedQuantityBase { get { return QtyToHandleBase; }
      set {
        if (decimal.Equals(SelectedQuantityBase, value)) { return; }
        QtyToHandleBase = value;
        OnPropertyChanged(nameof(SelectedQuantityBase));
      }
    }
    
    /// <summary>
    /// Private stored value, so outside writes must go through QtyToHandle, which keeps the base
    /// quantity in step.
    /// </summary>
    [Realms.MapTo("QtyToHandle_")]
    private decimal QtyToHandle_ { get; set; }
    [Realms.Ignored]
    public decimal QtyToHandle { get { return QtyToHandle_; }
      set { 
        if (decimal.Equals(QtyToHandle, value)) { return; } 
        QtyToHandle_ = value;
        // A full quantity copies QtyOutstandingBase as is, which avoids rounding drift: with
        // QtyOutstanding 10 and QtyOutstandingBase 120, setting 10 gives 120. Otherwise the base
        // value is rewritten only when it no longer divides back to the new value at 5 decimals:
        // with QtyPerUnitOfMeasure 12, setting 3 gives 36. QtyPerUnitOfMeasure must be nonzero on
        // this path, since decimal division by zero throws.
        if (QtyToHandle_ == QtyOutstanding && QtyOutstandingBase != 0m) { QtyToHandleBase_ = QtyOutstandingBase; }
        else if (Math.Round(QtyToHandleBase_ / QtyPerUnitOfMeasure, 5) != value) { QtyToHandleBase_ = value * QtyPerUnitOfMeasure; }
        // Raised under both names because SelectedQuantity reads the same backing value.
        OnPropertyChanged(nameof(SelectedQuantity));
        OnPropertyChanged(nameof(QtyToHandle)); }
    }
    
    [Realms.MapTo("QtyToHandleBase_")]
    private decimal QtyToHandleBase_ { get; set; }
    [Realms.Ignored]
    public decimal QtyToHandleBase { get { return QtyToHandleBase_; }
      set {
        if (decimal.Equals(QtyToHandleBase, value)) { return; } 
        QtyToHandleBase_ = value;
        // Mirrors the QtyToHandle setter. A full base quantity copies QtyOutstanding; otherwise
        // the unit quantity is derived and rounded to 5 decimals. With QtyPerUnitOfMeasure 12,
        // setting 30 gives 2.5 and setting 10 gives 0.83333.
        if (QtyToHandleBase_ == QtyOutstandingBase && QtyOutstanding != 0m) { QtyToHandle_ = QtyOutstanding; }
        else if (QtyToHandle_ * QtyPerUnitOfMeasure != value) { QtyToHandle_ = Math.Round(value / QtyPerUnitOfMeasure, 5); }
        OnPropertyChanged(nameof(SelectedQuantityBase));
        OnPropertyChanged(nameof(QtyToHandleBase));
      } 
    }


    [Realms.MapTo("LotNo")]
    public string LotNo { get; set; } = "";
    
    [Realms.MapTo("LockedLotNo")]
    public bool LockedLotNo { get; set; }

    [Realms.MapTo("SerialNo")]
    public string SerialNo { get; set; } = "";
    
    [Realms.MapTo("LockedSerialNo")]
    public bool LockedSerialNo { get; set; } 

    [Realms.MapTo("ActionType")]
    public string ActionType { get; set; }

    [Realms.MapTo("Modified")]
    public bool Modified { get; set; }

    [Realms.MapTo("SyncId")]
    public string SyncId { get; set; }

    [Realms.MapTo("Completed")]
    public bool Completed { get; set; }

    [Realms.Indexed]
    [Realms.MapTo("ParentLineId")]
    public string ParentLineId { get; set; }

    [Realms.MapTo("ServerEntryNo")]
    public int ServerEntryNo { get; set; }

    [Realms.MapTo("SublineNo")]
    public int SublineNo { get; set; }

    /// <summary>
    /// A line counts as a subline when it refers to a parent line; invalid objects report false.
    /// </summary>
    [Realms.Ignored]
    public bool IsSubline => IsValid && ParentLineId != null;
    
    [Realms.MapTo("ExpirationDate")]
    public DateTimeOffset? ExpirationDate { get; set; }

    /// <summary>
    /// True when either the serial or the lot number holds non-blank text; invalid objects report
    /// false.
    /// </summary>
    [Realms.Ignored]
    public bool HasTracking => IsValid && (!String.IsNullOrWhiteSpace(SerialNo) || !String.IsNullOrWhiteSpace(LotNo));
    
    public bool IsContainer { get; set; }


    public bool HasContents { get; set; }
    
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this reads as (IsContainer &amp;&amp; !HasContents) ||
    /// IsSubline. An empty container or any subline can be deleted, while a container with contents
    /// that is not a subline cannot.
    /// </summary>
    [Realms.Ignored]
    public bool CanBeDeleted => IsContainer && !HasContents || IsSubline;

    [Realms.MapTo("IncludedInContainer")]
    public bool IncludedInContainer { get; set; }

    [Realms.MapTo("SelectedLicensePlateId")]
    public string SelectedLicensePlateId { get; set; } = "";

    /// <summary>
    /// Maps changes of stored fields to the wrapper names that read them, so listeners bound to
    /// QuestionnaireStatus, SelectedQuantity, QtyToHandle and their base counterparts are notified,
    /// along with the StatusColor name, which this class does not declare. Every name, matched or
    /// not, is still passed to the base implementation.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName) {
      switch(propertyName) {
        case nameof(IntQuestionnaireStatus):
          RaisePropertyChanged(nameof(QuestionnaireStatus));
          break;
        case nameof(QtyToHandle_):
          RaisePropertyChanged(nameof(SelectedQuantity));
          RaisePropertyChanged("StatusColor");
          RaisePropertyChanged(nameof(QtyToHandle));
          break;
        case nameof(QtyToHandleBase_):
          RaisePropertyChanged(nameof(SelectedQuantityBase));
          RaisePropertyChanged("StatusColor");
          RaisePropertyChanged(nameof(QtyToHandleBase));
          break;
        case nameof(HasContents):
          RaisePropertyChanged(nameof(CanBeDeleted));
          break;
      }
      base.OnPropertyChanged(propertyName);
    }



    /// <summary>
    /// A new helper is built on every call rather than cached.
    /// </summary>
    private DocumentLineHelper<PutAwayHeader, PutAwayLine> GetLineHelper() {
      return new DocumentLineHelper<PutAwayHeader, PutAwayLine>();
    }


    /// <summary>
    /// Chooses between the helper's two update paths; the default false always takes the full
    /// update.
    /// </summary>
    public void UpdateQuestionnaireStatus(bool onlyIfUnknown=false) {
      var lineHelper = GetLineHelper();
      if (onlyIfUnknown) {
        lineHelper.UpdateUnknownQuestionnaireStatus(this);
      } else {
        lineHelper.UpdateQuestionnaireStatus(this);
      }
    }

  }
}
