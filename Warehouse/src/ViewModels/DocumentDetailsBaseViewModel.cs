/*
 * Drives a warehouse document screen: a header's lines are read from the local Realm database,
 * filtered and ordered into DocumentLines, and the user picks a line, bin and license plate, then
 * sets quantities by buttons, typed values or barcode scans. Setting SelectedLine, SelectedBin or
 * SelectedLicensePlate recomputes the maximum quantity, questionnaire values, quantity buttons,
 * line navigation and the edit popup. Quantity edits, sublines and deletions are written in Realm
 * transactions that mark lines and the document Modified. Init must receive the header first;
 * RefreshList rebuilds the list after filter, order, send or lock changes; CleanUp runs when the
 * page is popped.
 */
using MvvmHelpers.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Controls;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.LicensePlates;
using Warehouse.Models.Questionnaires;
using Warehouse.Pages.Common;
using Warehouse.Resources;
using Warehouse.ViewModels.Common;
using Warehouse.ViewModels.Info;
using Warehouse.ViewModels.LicensePlates;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Warehouse.ViewModels.Questionnaires;
using Realms;

namespace Warehouse.ViewModels
{
    /// <summary>
    /// HDR and LN are the Realm header and line types, each needing a parameterless constructor.
    /// One instance serves both the details page and the edit-line popup, since ShowEditLinePopup
    /// sets this instance as the popup's binding context.
    /// </summary>
    public abstract class DocumentDetailsBaseViewModel<HDR, LN> : WarehouseBaseViewModel, IDocumentDetailsViewModel, IEditLineViewModel
        where HDR : RealmObject, IDocumentHeader, new()
        where LN : RealmObject, IDocumentLine, new()
    {
        /// <summary>
        /// List filters applied by RefreshList. LicensePlates and Summary are routed to their own
        /// list builders, so RefreshList never passes Summary to SetListFilter; Item restricts the
        /// list to ItemNoFilter, and PendingInBin falls back to Pending when no bin is selected.
        /// </summary>
        public enum FilterType
        {
            All,
            Pending,
            PendingInBin,
            Item,
            LicensePlates,
            Summary
        }

        /// <summary>
        /// Sort keys for SetListOrder. They order only the main lines, and each main line's
        /// sublines follow it; DefaultOrder sorts by the lines' Sorting field.
        /// </summary>
        public enum OrderType
        {
            DefaultOrder,
            Bin,
            ProductName,
            ProductCode,
        }

        #region Variables
        /// <summary>
        /// Helpers used across this class: _docHelper works on whole documents (queries, send,
        /// lock), _lineHelper on parent and subline relations, _qHelper on questionnaires and
        /// answers.
        /// </summary>
        protected readonly DocumentHelper<HDR, LN> _docHelper = new DocumentHelper<HDR, LN>();
        protected readonly DocumentLineHelper<HDR, LN> _lineHelper = new DocumentLineHelper<HDR, LN>();
        protected readonly QuestionnaireHelper _qHelper = new QuestionnaireHelper();

        /// <summary>
        /// Read in the constructor to decide whether the print commands exist, so an override runs
        /// before the subclass constructor body and must not rely on state that body sets.
        /// </summary>
        public abstract HeaderPrintingOptions HeaderPrintingOptions { get; }
        public abstract LinePrintingOptions LinePrintingOptions { get; }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Bound to GoToHeaderDetailsCommand, which is disabled while NavigationInProcess is set.
        /// </summary>
        protected abstract Task GoToHeaderDetails();
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Gatekeeper for every SelectedBin assignment, including the constructor's default bin and
        /// the null set by the summary and license plate lists. Returning false leaves the current
        /// bin in place with no change notification, so overrides must also decide what to do with
        /// null.
        /// </summary>
        protected abstract bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin);
        #endregion

        #region Configuration methods
        /// <summary>
        /// Sublines hold tracking numbers or per-bin quantities, so they are allowed when either is
        /// enabled; MultipleBinsPerLine and CanChangeBin also feed CreateSubline, CanChangeQuantity
        /// and CanChangeSelectedBin.
        /// </summary>
        protected virtual bool CanCreateSublines => CanSpecifyTracking || MultipleBinsPerLine;
        protected virtual bool CanEditMainLines => !MultipleBinsPerLine;
        protected virtual bool CanChangeBin => true;
        protected virtual bool MultipleBinsPerLine => false;
        protected virtual bool CanSpecifyTracking => true;
        #endregion

        #region Properties
        QuantityPanelActionType _selectedAction;
        /// <summary>
        /// Switching between Take and Place drops the selection, because the maximum quantity and
        /// button states depend on the action.
        /// </summary>
        public QuantityPanelActionType SelectedAction
        {
            get { return _selectedAction; }
            set
            {
                if (_selectedAction == value)
                    return;

                _selectedAction = value;
                RaisePropertyChanged();
                SelectedLine = null;

                // IsValid guards against a header Realm has already removed. All and Summary are
                // kept as they are; any other filter is replaced by the recommendation from
                // GetRecommendedPendingFilter before the list is rebuilt.
                if (SelectedDocument?.IsValid ?? false)
                {
                    SelectedFilter = ((SelectedFilter == FilterType.All || SelectedFilter == FilterType.Summary)) ?
                                        SelectedFilter
                                        : GetRecommendedPendingFilter();

                    RefreshList();
                }
                
            }
        }

        /// <summary>
        /// Read only in UpdateMaxQuantity: when true, Place is capped by
        /// _docHelper.GetComplementaryAvailableQuantity instead of by the outstanding quantity.
        /// </summary>
        protected virtual bool CheckTakenQuantityWhenPlacing => false;
        /// <summary>
        /// When true, scanned expiration dates are copied onto new sublines in CreateSubline and
        /// onto tracked lines through UpdateExpirationDate.
        /// </summary>
        protected virtual bool UpdateExpirationDateFromBarcode => false;

        public virtual bool CanAddLicensePlates => Editable && AppSettings.LicensePlatesEnabled;
        public virtual bool CanChangeUnitOfMeasure => false;

        /// <summary>
        /// Only sublines are deletable from the selection; a main line passed to DeleteLine is
        /// reset by ClearParentLineValues unless it already holds default values.
        /// </summary>
        public bool SelectedLineCanBeDeleted => Editable && SelectedLine != null && SelectedLine.IsSubline;

        LN _selectedLine;
        public LN SelectedLine
        {
            get { return _selectedLine; }
            set
            {
                if (Equals(_selectedLine, value))
                    return;
                // Set true for the whole update and reset at the end; if the DeleteLine call below
                // makes a nested set change the selection, that inner call resets the flag and
                // this one returns early.
                UpdatingSelectedLine = true;

                var previousLine = _selectedLine;
                _selectedLine = value;

                // First round of notifications for the line as given; they are repeated below when
                // the selection is redirected to a subline.
                RaisePropertyChanged(nameof(SelectedLineCanBeDeleted));
                RaisePropertyChanged(nameof(SelectedDocumentLine));
                RaisePropertyChanged(nameof(SelectedItem));
                RaisePropertyChanged(nameof(SelectedQuantity));
                RaisePropertyChanged(nameof(UnitOfMeasureCode));
                RaisePropertyChanged(nameof(CanChangeSelectedLineQuantity));
                RaisePropertyChanged(nameof(OnUnitOfMeasureTappedCommandEnabled));

                // Leaving an empty subline deletes it, so sublines created just by selecting a
                // main line under a bin or plate don't pile up. Example: selecting a line while
                // bin B is active creates an empty subline; picking another line without entering
                // a quantity removes it again.
                if (previousLine != null
                    && previousLine.IsValid
                    && previousLine.IsSubline
                    && previousLine.SelectedQuantity == 0)
                {
                    // DeleteLine may collapse the parent's only remaining subline and select the
                    // parent; when that replaced the new selection, the nested set has already
                    // done all follow-up work, so this call stops here.
                    var line = _selectedLine;
                    DeleteLine(previousLine);
                    if (line != _selectedLine)
                        return;
                }

                // With a bin or license plate active, a main line is swapped for its subline for
                // that bin and plate, created if needed; SelectOrCreateSublineIfRequired returns
                // null when the main line itself should stay selected. A newly created subline is
                // already selected by a nested set inside CreateSubline, so the updates below then
                // run a second time on the same line.
                if (_selectedLine != null && !_selectedLine.IsSubline
                    && (SelectedBin != null || SelectedLicensePlate != null))
                {
                    _selectedLine = SelectOrCreateSublineIfRequired(_selectedLine) ?? _selectedLine;

                    RaisePropertyChanged(nameof(SelectedLineCanBeDeleted));
                    RaisePropertyChanged(nameof(SelectedDocumentLine));
                    RaisePropertyChanged(nameof(SelectedItem));
                    RaisePropertyChanged(nameof(SelectedQuantity));
                    RaisePropertyChanged(nameof(UnitOfMeasureCode));
                    RaisePropertyChanged(nameof(CanChangeSelectedLineQuantity));
                    RaisePropertyChanged(nameof(OnUnitOfMeasureTappedCommandEnabled));
                }

                // ParentLine is the main line of a selected subline, found by passing the visible
                // list to _lineHelper.GetParentFor; SetSelectedLineQuantity rolls subline totals
                // up into it.
                ParentLine = _selectedLine?.IsSubline ?? false ? _lineHelper.GetParentFor(SelectedLine, DocumentLines) : null;

                // Order matters: UpdateVisibleQuantityActions compares SelectedQuantity with the
                // MaxQuantity computed first, and ShouldShowEditLinePopup reads the questionnaire
                // header loaded by UpdateQuestionnaireValuesForSelectedLine.
                UpdateMaxQuantity();
                UpdateQuestionnaireValuesForSelectedLine();
                UpdateVisibleQuantityActions();

                UpdateNavegationActions();
                // The setter is synchronous, so it waits at most 20 ms for the popup task; a push
                // or pop that takes longer finishes on its own after the setter returns.
                ShowOrHideEditLinePopupIfNecessary().Wait(20);

                RaisePropertyChanged();
                UpdatingSelectedLine = false;
            }
        }
        /// <summary>
        /// Interface-typed view of SelectedLine for code that only knows IDocumentLine; a value
        /// that isn't an LN is ignored, but a change is still raised so bindings re-read the real
        /// selection.
        /// </summary>
        public IDocumentLine SelectedDocumentLine
        {
            get => SelectedLine;
            set
            {
                if (Equals(SelectedDocumentLine, value))
                    return;

                if (value is LN line)
                    SelectedLine = line;

                RaisePropertyChanged();
            }
        }

        Item _selectedItem;
        /// <summary>
        /// Cached lookup of the selected line's item by primary key, refreshed only when the line's
        /// ItemNo differs from the cached item's No. Returns null with no line selected, or when
        /// Realm finds no item with that number.
        /// </summary>
        public Item SelectedItem
        {
            get
            {
                if (SelectedLine == null)
                    return null;

                if (_selectedItem == null || SelectedLine.ItemNo != _selectedItem.No)
                    _selectedItem = _realm.Find<Item>(SelectedLine.ItemNo);

                return _selectedItem;
            }
        }

        LN _parentLine;
        public LN ParentLine
        {
            get { return _parentLine; }
            set
            {
                if (object.Equals(_parentLine, value))
                    return;
                _parentLine = value;
                RaisePropertyChanged(nameof(ParentDocumentLine));
                RaisePropertyChanged(nameof(ParentLine));
            }
        }

        public IDocumentLine ParentDocumentLine => ParentLine;

        /// <summary>
        /// Reads and writes whichever quantity field matches the unit the line is using, so the
        /// panel shows numbers in the unit UnitOfMeasureCode names.
        /// </summary>
        public decimal SelectedQuantity
        {
            get
            {
                if (SelectedLine == null)
                    return 0;

                return SelectedLine.UsingBaseUnitOfMeasure ? SelectedLine.SelectedQuantityBase
                                                           : SelectedLine.SelectedQuantity;
            }
            set
            {
                if (decimal.Equals(SelectedQuantity, value))
                    return;

                // Writes go through SetSelectedLineQuantity, which may refuse them; the change
                // notification afterwards makes bindings re-read the stored value, so a refused
                // entry springs back to it.
                if (SelectedLine != null
                    && !(SelectedLine.UsingBaseUnitOfMeasure && SelectedLine.SelectedQuantityBase == value)
                    && !(!SelectedLine.UsingBaseUnitOfMeasure && SelectedLine.SelectedQuantity == value))
                {
                    SetSelectedLineQuantity(value);
                    UpdateVisibleQuantityActions();
                }

                RaisePropertyChanged();
            }
        }

        decimal _outstandingQuantity;
        /// <summary>
        /// Outstanding quantity of the selected line or subline, set by UpdateMaxQuantity.
        /// VisibleMaxQuantity shows the smaller of it and MaxQuantity, e.g. MaxQuantity 5 and
        /// OutstandingQuantity 3 show 3.
        /// </summary>
        public decimal OutstandingQuantity
        {
            get { return _outstandingQuantity; }
            set
            {
                if (decimal.Equals(_outstandingQuantity, value))
                    return;
                _outstandingQuantity = value;
                RaisePropertyChanged(nameof(VisibleMaxQuantity));
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unit code matching the field SelectedQuantity reads; empty when nothing is selected.
        /// </summary>
        public string UnitOfMeasureCode
        {
            get
            {
                if (SelectedLine is null)
                    return "";

                return SelectedLine.UsingBaseUnitOfMeasure ? SelectedLine.BaseUnitOfMeasureCode
                                                           : SelectedLine.UnitOfMeasureCode;

            }
        }

        HDR _selectedDocument;
        /// <summary>
        /// The header passed to Init and cleared by CleanUp; line queries through
        /// _docHelper.GetQueryFor start from it.
        /// </summary>
        public HDR SelectedDocument
        {
            get { return _selectedDocument; }
            set
            {
                if (object.Equals(_selectedDocument, value))
                    return;
                _selectedDocument = value;
                RaisePropertyChanged();
            }
        }

        ObservableCollection<LN> _documentLines;
        /// <summary>
        /// The visible list. Refresh methods replace it with a new collection, while CreateSubline,
        /// DeleteLine and the collapse and clear methods edit it in place; line navigation works
        /// with indexes into it, and parents are looked up by passing it to
        /// _lineHelper.GetParentFor.
        /// </summary>
        public ObservableCollection<LN> DocumentLines
        {
            get { return _documentLines; }
            protected set
            {
                if (object.Equals(DocumentLines, value))
                    return;
                _documentLines = value;

                RaisePropertyChanged();
            }
        }

        string _maxQuantityReachedMessage;
        /// <summary>
        /// Message shown when a change would exceed MaxQuantity; UpdateMaxQuantity sets it to
        /// explain the current limit.
        /// </summary>
        public string MaxQuantityReachedMessage
        {
            get { return _maxQuantityReachedMessage; }
            set
            {
                if (string.Equals(_maxQuantityReachedMessage, value))
                    return;
                _maxQuantityReachedMessage = value;
                RaisePropertyChanged();
            }
        }

        decimal _maxQuantity;
        /// <summary>
        /// Highest quantity the selected line may hold for the current action, bin, plate and
        /// tracking, computed by UpdateMaxQuantity; 0 blocks every increase.
        /// </summary>
        public decimal MaxQuantity
        {
            get { return _maxQuantity; }
            set
            {
                if (decimal.Equals(_maxQuantity, value))
                    return;
                _maxQuantity = value;
                RaisePropertyChanged(nameof(VisibleMaxQuantity));
                RaisePropertyChanged();
            }
        }

        public decimal VisibleMaxQuantity => Math.Min(MaxQuantity, OutstandingQuantity);

        Bin _selectedBin;
        /// <summary>
        /// A bin is taken only if the subclass check accepts it. Accepting one clears the selected
        /// line and license plate, since sublines and limits depend on the bin, and recomputes the
        /// limit, which drops to 0 with NoLineSelected until a line is chosen.
        /// </summary>
        public Bin SelectedBin
        {
            get { return _selectedBin; }
            set
            {
                if (object.Equals(_selectedBin, value))
                    return;

                if (CheckThatBinCanBeUsedAndShowErrorIfNot(value))
                {
                    _selectedBin = value;
                    RaisePropertyChanged(nameof(CanChangeSelectedLineQuantity));
                    RaisePropertyChanged();
                    SelectedLine = null;

                    SelectedLicensePlate = null;

                    UpdateMaxQuantity();
                    UpdateVisibleQuantityActions();
                }
                
            }
        }

        LicensePlate _selectedLicensePlate;
        /// <summary>
        /// Choosing a plate clears the line, so the next selection resolves to the subline for that
        /// plate; the bin is left as it is.
        /// </summary>
        public LicensePlate SelectedLicensePlate
        {
            get { return _selectedLicensePlate; }
            set
            {
                if (object.Equals(_selectedLicensePlate, value))
                    return;

                _selectedLicensePlate = value;
                RaisePropertyChanged();
                SelectedLine = null;
            }
        }

        /// <summary>
        /// Computed on each read with no backing field, so LockedStatusChanged raises these by name
        /// after a lock or unlock.
        /// </summary>
        public bool Editable => DocumentCanBeEdited();

        /// <summary>
        /// Runs the same checks as a quantity edit but silently, for enabling controls.
        /// </summary>
        public bool CanChangeSelectedLineQuantity => CanChangeQuantity(SelectedLine, showError: false);
        public bool CanBeLocked => DocumentCanBeLocked();
        public bool LockedByAnotherUser => IsDocumentLockedByAnotherUser();

        bool _isRefreshing;
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                if (_isRefreshing == value)
                    return;
                _isRefreshing = value;
                RaisePropertyChanged();
            }
        }

        bool _takeAllEnabled;
        public bool TakeAllEnabled
        {
            get { return _takeAllEnabled; }
            set
            {
                if (_takeAllEnabled == value)
                    return;
                _takeAllEnabled = value;
                RaisePropertyChanged();
            }
        }

        bool _placeAllEnabled;
        public bool PlaceAllEnabled
        {
            get { return _placeAllEnabled; }
            set
            {
                if (_placeAllEnabled == value)
                    return;
                _placeAllEnabled = value;
                RaisePropertyChanged();
            }
        }

        bool _nextLineAvailable;
        public bool NextLineAvailable
        {
            get { return _nextLineAvailable; }
            private set
            {
                if (_nextLineAvailable == value)
                    return;
                _nextLineAvailable = value;
                RaisePropertyChanged();
            }
        }

        bool _prevLineAvailable;
        public bool PrevLineAvailable
        {
            get { return _prevLineAvailable; }
            private set
            {
                if (_prevLineAvailable == value)
                    return;
                _prevLineAvailable = value;
                RaisePropertyChanged();
            }
        }

        bool _navigatingThroughLines;
        /// <summary>
        /// True only while SelectNextLine or SelectPreviousLine changes the selection;
        /// ShowOrHideEditLinePopupIfNecessary then leaves the popup as it is.
        /// </summary>
        public bool NavigatingThroughLines
        {
            get { return _navigatingThroughLines; }
            set
            {
                if (_navigatingThroughLines == value)
                    return;
                _navigatingThroughLines = value;
                RaisePropertyChanged();
            }
        }

        bool _updatingSelectedLine;
        /// <summary>
        /// True while the SelectedLine setter runs its follow-up updates.
        /// </summary>
        public bool UpdatingSelectedLine
        {
            get { return _updatingSelectedLine; }
            set
            {
                if (_updatingSelectedLine == value)
                    return;
                _updatingSelectedLine = value;
                RaisePropertyChanged();
            }
        }

        EmptyListType _emptyListType;
        /// <summary>
        /// Set by RefreshList: SelectedFilters when the document has lines, so an empty list comes
        /// from the filter, and Default when the document has none.
        /// </summary>
        public EmptyListType EmptyListType
        {
            get { return _emptyListType; }
            set
            {
                if (_emptyListType == value)
                    return;
                _emptyListType = value;
                RaisePropertyChanged();
            }
        }

        FilterType _selectedFilter;
        public FilterType SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                if (Equals(SelectedFilter, value))
                    return;
                _selectedFilter = value;
                RaisePropertyChanged(nameof(SelectedFilterLabel));
                RaisePropertyChanged(nameof(SelectedFilterStatus));
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Text for the filter button; the Item filter shows the filtered item number itself rather
        /// than a fixed label.
        /// </summary>
        public string SelectedFilterLabel
        {
            get
            {
                switch (SelectedFilter)
                {
                    case FilterType.All:
                        return WarehouseStrings.All;
                    case FilterType.Pending:
                        return WarehouseStrings.Pending;
                    case FilterType.PendingInBin:
                        return WarehouseStrings.PendingInBin;
                    case FilterType.Item:
                        return ItemNoFilter;
                    case FilterType.LicensePlates:
                        return WarehouseStrings.LicensePlates;
                    case FilterType.Summary:
                        return WarehouseStrings.Summary;
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Item reports ClearFilter because, while filtering by item, OnSelectFilter replaces that
        /// filter with the recommended one instead of opening the filter menu.
        /// </summary>
        public FilterButtonStatus SelectedFilterStatus
        {
            get
            {
                switch (SelectedFilter)
                {
                    case FilterType.All:
                        return FilterButtonStatus.NoFilter;
                    case FilterType.Pending:
                        return FilterButtonStatus.FilterSelected;
                    case FilterType.PendingInBin:
                        return FilterButtonStatus.FilterSelected;
                    case FilterType.Item:
                        return FilterButtonStatus.ClearFilter;
                    case FilterType.LicensePlates:
                        return FilterButtonStatus.FilterSelected;
                    case FilterType.Summary:
                        return FilterButtonStatus.FilterSelected;
                    default:
                        return FilterButtonStatus.NoFilter;
                }
            }
        }
        string _itemNoFilter;
        /// <summary>
        /// Item number used by the Item filter; changing it also updates the label, which shows
        /// this number.
        /// </summary>
        public string ItemNoFilter
        {
            get { return _itemNoFilter; }
            set
            {
                if (string.Equals(_itemNoFilter, value))
                    return;
                _itemNoFilter = value;
                RaisePropertyChanged(nameof(SelectedFilterLabel));
                RaisePropertyChanged();
            }
        }

        ICommand _sortCommand;
        public ICommand SortCommand
        {
            get { return _sortCommand; }
            set
            {
                if (Equals(_sortCommand, value))
                    return;
                _sortCommand = value;
                RaisePropertyChanged();
            }
        }
        OrderType _selectedOrder;
        /// <summary>
        /// Plain property with no change notification; OnSelectOrder sets it and then rebuilds the
        /// list itself, and subclasses may override it.
        /// </summary>
        public virtual OrderType SelectedOrder { get => _selectedOrder; set => _selectedOrder = value; }
        /// <summary>
        /// When an override returns a non-empty action type, lines of other action types are left
        /// out of the lists, the filter recommendation, barcode matching and license plate
        /// handling; null disables that restriction.
        /// </summary>
        public virtual string ActionTypeFilter => null;

        ICommand _refreshCommand;
        public ICommand RefreshCommand
        {
            get { return _refreshCommand; }
            set
            {
                if (Equals(_refreshCommand, value))
                    return;
                _refreshCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _sendToServerCommand;
        public ICommand SendToServerCommand
        {
            get { return _sendToServerCommand; }
            set
            {
                if (Equals(_sendToServerCommand, value))
                    return;
                _sendToServerCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _goToItemInfoCommand;
        public ICommand GoToItemInfoCommand
        {
            get { return _goToItemInfoCommand; }
            set
            {
                if (Equals(_goToItemInfoCommand, value))
                    return;
                _goToItemInfoCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _goToSettingsCommand;
        public ICommand GoToSettingsCommand
        {
            get { return _goToSettingsCommand; }
            set
            {
                if (Equals(_goToSettingsCommand, value))
                    return;
                _goToSettingsCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _goToSelectedItemInfoCommand;
        public ICommand GoToSelectedItemInfoCommand
        {
            get { return _goToSelectedItemInfoCommand; }
            set
            {
                if (Equals(_goToSelectedItemInfoCommand, value))
                    return;
                _goToSelectedItemInfoCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _goToBinContentsCommand;
        public ICommand GoToBinContentsCommand
        {
            get { return _goToBinContentsCommand; }
            set
            {
                if (Equals(_goToBinContentsCommand, value))
                    return;
                _goToBinContentsCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _goToHeaderDetailsCommand;
        public ICommand GoToHeaderDetailsCommand
        {
            get { return _goToHeaderDetailsCommand; }
            set
            {
                if (Equals(_goToHeaderDetailsCommand, value))
                    return;
                _goToHeaderDetailsCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _deleteLineCommand;
        public ICommand DeleteLineCommand
        {
            get { return _deleteLineCommand; }
            set
            {
                if (Equals(_deleteLineCommand, value))
                    return;
                _deleteLineCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _deleteSelectedLineCommand;
        public ICommand DeleteSelectedLineCommand
        {
            get { return _deleteSelectedLineCommand; }
            set
            {
                if (Equals(_deleteSelectedLineCommand, value))
                    return;
                _deleteSelectedLineCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _lockHeaderCommand;
        public ICommand LockHeaderCommand
        {
            get { return _lockHeaderCommand; }
            set
            {
                if (Equals(_lockHeaderCommand, value))
                    return;
                _lockHeaderCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _unlockHeaderCommand;
        public ICommand UnlockHeaderCommand
        {
            get { return _unlockHeaderCommand; }
            set
            {
                if (Equals(_unlockHeaderCommand, value))
                    return;
                _unlockHeaderCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _barcodeCommand;
        public ICommand BarcodeCommand
        {
            get { return _barcodeCommand; }
            set
            {
                if (Equals(_barcodeCommand, value))
                    return;
                _barcodeCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _filterCommand;
        public ICommand FilterCommand
        {
            get { return _filterCommand; }
            set
            {
                if (Equals(_filterCommand, value))
                    return;
                _filterCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _printHeaderCommand;
        public ICommand PrintHeaderCommand
        {
            get { return _printHeaderCommand; }
            set
            {
                if (Equals(_printHeaderCommand, value))
                    return;
                _printHeaderCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _printLineCommand;
        public ICommand PrintLineCommand
        {
            get { return _printLineCommand; }
            set
            {
                if (Equals(_printLineCommand, value))
                    return;
                _printLineCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _showEditLinePageCommand;
        public ICommand ShowEditLinePageCommand
        {
            get { return _showEditLinePageCommand; }
            set
            {
                if (Equals(_showEditLinePageCommand, value))
                    return;
                _showEditLinePageCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _addUnitToQuantityCommand;
        public ICommand AddUnitToQuantityCommand
        {
            get { return _addUnitToQuantityCommand; }
            set
            {
                if (Equals(_addUnitToQuantityCommand, value))
                    return;
                _addUnitToQuantityCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _removeUnitFromQuantityCommand;
        public ICommand RemoveUnitFromQuantityCommand
        {
            get { return _removeUnitFromQuantityCommand; }
            set
            {
                if (Equals(_removeUnitFromQuantityCommand, value))
                    return;
                _removeUnitFromQuantityCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _takeAllUnitsCommand;
        public ICommand TakeAllUnitsCommand
        {
            get { return _takeAllUnitsCommand; }
            set
            {
                if (Equals(_takeAllUnitsCommand, value))
                    return;
                _takeAllUnitsCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _placeAllUnitsCommand;
        public ICommand PlaceAllUnitsCommand
        {
            get { return _placeAllUnitsCommand; }
            set
            {
                if (Equals(_placeAllUnitsCommand, value))
                    return;
                _placeAllUnitsCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _addLicensePlateCommand;
        public ICommand AddLicensePlateCommand
        {
            get { return _addLicensePlateCommand; }
            set
            {
                if (Equals(_addLicensePlateCommand, value))
                    return;
                _addLicensePlateCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _onUnitOfMeasureTappedCommand;
        public ICommand OnUnitOfMeasureTappedCommand
        {
            get { return _onUnitOfMeasureTappedCommand; }
            set
            {
                if (Equals(_onUnitOfMeasureTappedCommand, value))
                    return;
                _onUnitOfMeasureTappedCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _selectNextLineCommand;
        public ICommand SelectNextLineCommand
        {
            get { return _selectNextLineCommand; }
            set
            {
                if (Equals(_selectNextLineCommand, value))
                    return;
                _selectNextLineCommand = value;
                RaisePropertyChanged();
            }
        }

        ICommand _selectPreviousLineCommand;
        public ICommand SelectPreviousLineCommand
        {
            get { return _selectPreviousLineCommand; }
            set
            {
                if (Equals(_selectPreviousLineCommand, value))
                    return;
                _selectPreviousLineCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The unit toggle is offered only when the subclass allows unit changes and the line has a
        /// base unit of a different size, e.g. 12 per box gives a factor other than 1 and enables
        /// it; with a factor of 1 both units would show the same numbers.
        /// </summary>
        public bool OnUnitOfMeasureTappedCommandEnabled
        {
            get
            {
                if (SelectedLine == null || !CanChangeUnitOfMeasure)
                    return false;

                return !string.IsNullOrEmpty(SelectedLine.BaseUnitOfMeasureCode)
                    && SelectedLine.QtyPerUnitOfMeasure != 1;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Wires the commands. Navigation commands and sending are disabled while
        /// NavigationInProcess is set, the edit-line command while the popup is up, and line
        /// stepping while no next or previous line exists.
        /// </summary>
        public DocumentDetailsBaseViewModel()
        {
            BarcodeCommand = new AsyncCommand<Barcode>(OnBarcodeReceived);
            RefreshCommand = new AsyncCommand(RefreshFromServer);
            SendToServerCommand = new AsyncCommand(ConfirmAndSendToServer, t => !NavigationInProcess);
            GoToItemInfoCommand = new AsyncCommand<LN>(GoToItemInfo);
            GoToSelectedItemInfoCommand = new AsyncCommand(GoToSelectedItemInfo, t => !NavigationInProcess);
            GoToSettingsCommand = new AsyncCommand(GoToSettings, t => !NavigationInProcess);
            GoToHeaderDetailsCommand = new AsyncCommand(GoToHeaderDetails, t => !NavigationInProcess);
            DeleteLineCommand = new Command<LN>(DeleteLine);
            DeleteSelectedLineCommand = new Command(() => DeleteLine(SelectedLine));
            LockHeaderCommand = new AsyncCommand(() => LockDocument(force: false));
            UnlockHeaderCommand = new AsyncCommand(UnlockDocument);
            GoToBinContentsCommand = new AsyncCommand(GoToBinContents, t => !NavigationInProcess);
            FilterCommand = new AsyncCommand(OnSelectFilter);
            SortCommand = new AsyncCommand(OnSelectOrder);
            // The print commands stay null when printing is disabled, so the bound controls have
            // no command to run.
            PrintHeaderCommand = HeaderPrintingOptions.Enabled ? new Command(() => PrintHelper.Current.ShowPrintDialog(SelectedDocument, HeaderPrintingOptions)) : null;
            PrintLineCommand = LinePrintingOptions.Enabled ? new Command(() => PrintHelper.Current.ShowPrintDialog(SelectedDocument, SelectedLine, LinePrintingOptions)) : null;
            ShowEditLinePageCommand = new AsyncCommand(ShowEditLinePopup, t => !PopupVisible);
            AddUnitToQuantityCommand = new Command(AddUnitToQuantity);
            RemoveUnitFromQuantityCommand = new Command(RemoveUnitFromQuantity);
            TakeAllUnitsCommand = new Command(TakeAll);
            PlaceAllUnitsCommand = new Command(PlaceAll);
            AddLicensePlateCommand = new AsyncCommand(GoToSelectEmptyLicensePlatePage, t => !NavigationInProcess);
            OnUnitOfMeasureTappedCommand = new Command(ToggleUnitOfMeasure);
            SelectNextLineCommand = new Command(SelectNextLine, () => NextLineAvailable);
            SelectPreviousLineCommand = new Command(SelectPreviousLine, () => PrevLineAvailable);

            // Starting state: no filter, and a limit message saying no bin is chosen.
            SelectedFilter = FilterType.All;
            MaxQuantityReachedMessage = WarehouseStrings.NoBinSelected;

            // The location's default bin passes through CheckThatBinCanBeUsedAndShowErrorIfNot, so
            // that check runs before Init has set SelectedDocument and before the subclass
            // constructor body.
            SelectedBin = ActiveLocation.DefaultBin;

            // Popping the page releases the line, list and header held by this instance through
            // CleanUp.
            PageWasPopped += (sender, e) => CleanUp();
        }
        #endregion

        #region Init and navigation methods
        /// <summary>
        /// initData must be the header; the cast throws for anything else. Lines pending deletion
        /// are removed before the first list is built.
        /// </summary>
        public override void Init(object initData)
        {
            SelectedDocument = (HDR)initData;
            _docHelper.RemoveLinesPendingDeletion(SelectedDocument);

            RefreshList();
        }

        /// <summary>
        /// Handles data returned by pages pushed from here: a completed questionnaire that asks for
        /// sending starts SendToServer without awaiting it, passing the questionnaire's post
        /// choice, and a license plate picked on the empty-plate page is added to the document.
        /// </summary>
        public override void ReverseInit(object returnedData)
        {
            if (returnedData is QuestionnaireResult plr)
            {
                if (plr.QuestionnarieCompleted && plr.SendToServer)
                    SendToServer(plr.PostDocument);
            }
            else if(returnedData is LicensePlate newLicensePlate)
            {
                AddLicensePlate(newLicensePlate);
            }
            
            base.ReverseInit(returnedData);
        }

        /// <summary>
        /// The line is cleared first because its setter may delete an empty subline and reads
        /// DocumentLines for navigation, which must still exist at that point.
        /// </summary>
        public virtual void CleanUp()
        {
            SelectedLine = null;
            DocumentLines = null;
            SelectedDocument = null;
        }
        #endregion

        #region Refresh and Send methods

        #region Refresh
        /// <summary>
        /// Forces a download for the current header and rebuilds the list only if it succeeded;
        /// IsRefreshing is reset once the call returns, whatever its result.
        /// </summary>
        protected async Task RefreshFromServer()
        {
            IsRefreshing = true;
            if (await _docHelper.DownloadDataFromServer(SelectedDocument, force: true))
                RefreshList();
            IsRefreshing = false;
        }
        #endregion

        #region Send
        /// <summary>
        /// Documents with a questionnaire go to it first; its result comes back through
        /// ReverseInit, which does the sending. Otherwise ConfirmSend supplies whether the user
        /// accepted and whether to post; a plain send with no local changes is refused with
        /// NothingToSend, while a post proceeds regardless.
        /// </summary>
        protected async Task ConfirmAndSendToServer()
        {
            if (!string.IsNullOrEmpty(SelectedDocument.QuestionnaireCode))
            {
                await GoToDocumentQuestionnaire();
                return;
            }

            var (accepted, post) = await ConfirmSend();
            if (!accepted)
                return;

            if (!post && !SelectedDocument.Modified)
            {
                AlertHelper.ShowError(WarehouseStrings.NothingToSend);
                return;
            }
                

            await SendToServer(post);
        }

        /// <summary>
        /// Clearing the selection first may delete an empty selected subline before sending. After
        /// a successful post the page is popped when the header has no lines left locally or is no
        /// longer assigned to this user; otherwise, including a failed send, the list is rebuilt
        /// with no filter.
        /// </summary>
        protected async Task SendToServer(bool post)
        {
            SelectedLine = null;
            var sentToServer = await _docHelper.SendToServer(SelectedDocument, post);
            var posted = post && sentToServer;
            var removeDocumentFromList = posted && _docHelper.GetQueryFor(SelectedDocument).Count() == 0;
            var docIsGone = posted && !_docHelper.IsDocAssignedToCurrentUser(SelectedDocument);
            if (removeDocumentFromList || docIsGone)
                await CoreMethods.PopPageModel(SelectedDocument, false, true);
            else
            {
                SelectedFilter = FilterType.All;
                RefreshList();
            }
        }
        #endregion

        #region Lock/Unlock Document
        /// <summary>
        /// force is passed through to _docHelper.LockHeader; only a successful lock re-raises the
        /// editing properties.
        /// </summary>
        protected async Task<bool> LockDocument(bool force = false)
        {
            bool result = await _docHelper.LockHeader(SelectedDocument, force);
            if (result)
                LockedStatusChanged();
            return result;
        }

        /// <summary>
        /// After a successful unlock the loading indicator covers resetting the filter to All and
        /// rebuilding the list, which happens only if another filter was active.
        /// </summary>
        protected async Task UnlockDocument()
        {
            if (await _docHelper.UnlockHeader(SelectedDocument))
            {
                UserDialogs.Instance.ShowLoading($"{WarehouseStrings.Loading}", null);
                LockedStatusChanged();
                if (SelectedFilter != FilterType.All)
                {
                    SelectedFilter = FilterType.All;
                    RefreshList();
                }
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Raises the derived properties that depend on the header's assignment, then recomputes
        /// the Take All and Place All buttons.
        /// </summary>
        void LockedStatusChanged()
        {
            RaisePropertyChanged(nameof(Editable));
            RaisePropertyChanged(nameof(CanBeLocked));
            RaisePropertyChanged(nameof(CanAddLicensePlates));
            RaisePropertyChanged(nameof(CanChangeSelectedLineQuantity));

            UpdateVisibleQuantityActions();
        }

        /// <summary>
        /// Offered only for an unassigned header. If the user agrees, the lock is forced and its
        /// result returned, so OnBarcodeReceived continues only after a successful lock.
        /// </summary>
        async Task<bool> AskUserToLockDocumentToContinue()
        {
            if (!DocumentCanBeLocked())
                return false;

            var shouldContinue = await UserDialogs.Instance.ConfirmAsync(
                message: WarehouseStrings.ConfirmLockToEditDocument,
                title: WarehouseStrings.Lock,
                okText: WarehouseStrings.Yes,
                cancelText: WarehouseStrings.No
            );

            if (shouldContinue)
                shouldContinue = await LockDocument(force: true);

            return shouldContinue;
        }
        #endregion

        #region List Filtering Methods
        /// <summary>
        /// Narrows a line query by SelectedFilter. PendingInBin becomes Pending when no bin is
        /// selected, because its condition reads SelectedBin.Code. Summary isn't handled here and
        /// reaches the exception; RefreshList builds that list elsewhere.
        /// </summary>
        protected IQueryable<LN> SetListFilter(IQueryable<LN> query)
        {
            if (SelectedFilter == FilterType.PendingInBin && SelectedBin == null)
                SelectedFilter = FilterType.Pending;

            switch (SelectedFilter)
            {
                case FilterType.All:
                    break;
                case FilterType.Pending:
                    query = query.Where(ln => !ln.Completed);
                    break;
                case FilterType.PendingInBin:
                    query = query
                        .Where(ln => !ln.Completed)
                        .Where(ln => ln.BinCode == this.SelectedBin.Code);
                    break;
                case FilterType.Item:
                    query = query.Where(ln => ln.ItemNo == ItemNoFilter);
                    break;
                case FilterType.LicensePlates:
                    query = query.Where(ln => ln.IsContainer);
                    break;
                default:
                    throw new NotImplementedException("The selected filter does not exist");

            }
                

            query = query.Where(ln => !ln.IncludedInContainer);//for SortList, LicensePlates' child lines will be shown with the LP
            return query;
        }

        /// <summary>
        /// While filtering by item, the button drops the item filter in favour of the recommended
        /// pending filter. Otherwise an action sheet lists All, Pending, PendingInBin when a bin is
        /// selected and bins are mandatory, LicensePlates when enabled, and Summary; Cancel matches
        /// no option and keeps the filter. The list is rebuilt only if the filter changed.
        /// </summary>
        protected async Task OnSelectFilter()
        {
            var currentFilter = SelectedFilter;
            if (SelectedFilter == FilterType.Item)
            {
                SelectedFilter = GetRecommendedPendingFilter();
            }
            else
            {
                var options = new List<string>
                {
                    WarehouseStrings.All,
                    WarehouseStrings.Pending
                };


                if (SelectedBin != null && ActiveLocation.BinMandatory)
                    options.Add(WarehouseStrings.PendingInBin);

                if (AppSettings.LicensePlatesEnabled)
                    options.Add(WarehouseStrings.LicensePlates);

                options.Add(WarehouseStrings.Summary);

                var filter = await CoreMethods.DisplayActionSheet(WarehouseStrings.Filter, WarehouseStrings.Cancel, null,
                               options.ToArray());

                if (filter == WarehouseStrings.All)
                    SelectedFilter = FilterType.All;

                if (filter == WarehouseStrings.Pending)
                    SelectedFilter = FilterType.Pending;

                if (filter == WarehouseStrings.PendingInBin)
                    SelectedFilter = FilterType.PendingInBin;

                if (filter == WarehouseStrings.LicensePlates)
                    SelectedFilter = FilterType.LicensePlates;

                if (filter == WarehouseStrings.Summary)
                    SelectedFilter = FilterType.Summary;
            }

            if (currentFilter != SelectedFilter)
                RefreshList();
        }

        /// <summary>
        /// Recommends a filter from the header's incomplete lines, within the action type if one is
        /// set: PendingInBin when some lie in the selected bin and bins are mandatory, Pending when
        /// some lie there but bins are optional or when open lines exist only elsewhere, and All
        /// when every line is complete. Example: three open lines, one in the selected bin, bins
        /// mandatory, gives PendingInBin.
        /// </summary>
        protected FilterType GetRecommendedPendingFilter()
        {
            var query = _docHelper.GetQueryFor(SelectedDocument).Where(ln => !ln.Completed);
            if (!string.IsNullOrEmpty(ActionTypeFilter))
                query = query.Where(ln => ln.ActionType == ActionTypeFilter);

            if (SelectedBin != null && query.Any(ln => ln.BinCode == this.SelectedBin.Code))
            {
                if (!ActiveLocation.BinMandatory)//if bins are not mandatory we show pending
                    return FilterType.Pending;

                return FilterType.PendingInBin;
            }

            if (query.Any())
                return FilterType.Pending;

            return FilterType.All;
        }

        /// <summary>
        /// The 'Pending in bin' filter is updated as soon as a bin becomes selected
        /// only if there are documents with lines to be handled in that bin.
        /// </summary>
        protected void SetRecommendedBinFilter(bool forceReload)
        {

            // forceReload rebuilds even when the recommendation is unchanged, which a new bin
            // needs because PendingInBin compares lines with the bin code.
            var newRecommendedFilter = GetRecommendedPendingFilter();
            if (forceReload || SelectedFilter != newRecommendedFilter)
            {
                SelectedFilter = newRecommendedFilter;
                RefreshList();
            }
        }

        /// <summary>
        /// Scanning the same item twice doesn't rebuild the list; any other item number or filter
        /// switches to the Item filter and rebuilds.
        /// </summary>
        public void FilterListByItem(string itemNo)
        {
            if (itemNo == ItemNoFilter && SelectedFilter == FilterType.Item)
                return;

            ItemNoFilter = itemNo;
            SelectedFilter = FilterType.Item;
            RefreshList();
        }
        #endregion

        #region Sort List Methods
        /// <summary>
        /// Cancel or any unmatched answer keeps SelectedOrder, but the list is rebuilt either way.
        /// </summary>
        protected async Task OnSelectOrder()
        {
            var sort = await CoreMethods.DisplayActionSheet(WarehouseStrings.Organize, WarehouseStrings.Cancel, null,
                           new[]{
                                WarehouseStrings.DefaultOrder,
                                WarehouseStrings.Bins,
                                WarehouseStrings.ProductName,
                                WarehouseStrings.ProductCode
                           });

            if (sort == WarehouseStrings.DefaultOrder)
                SelectedOrder = OrderType.DefaultOrder;
            if (sort == WarehouseStrings.Bins)
                SelectedOrder = OrderType.Bin;
            if (sort == WarehouseStrings.ProductName)
                SelectedOrder = OrderType.ProductName;
            if (sort == WarehouseStrings.ProductCode)
                SelectedOrder = OrderType.ProductCode;

            RefreshList();
        }

        /// <summary>
        /// Orders main lines by SelectedOrder and places each one's sublines right after it,
        /// highest SublineNo first. Example: parents A (Sorting 2) and B (Sorting 1), with B
        /// holding sublines 1 and 2, give B, B-2, B-1, A. Sublines whose parent isn't in the list
        /// are left out.
        /// </summary>
        protected List<LN> SetListOrder(List<LN> list)
        {

            var query = list.AsQueryable();

            // Here we build our lists query
            var lineGroups = query
                .Where(ln => ln.ParentLineId != null)
                .OrderBy(ln => ln.ParentLineId)
                .ThenByDescending(ln => ln.SublineNo)
                .GroupBy(ln => ln.ParentLineId);

            IOrderedQueryable<LN> orderedQuery;
            switch (SelectedOrder)
            {
                case OrderType.Bin:
                    orderedQuery = query.OrderBy(ln => ln.BinCode);
                    break;
                case OrderType.ProductName:
                    orderedQuery = query.OrderBy(ln => ln.Description);
                    break;
                case OrderType.ProductCode:
                    orderedQuery = query.OrderBy(ln => ln.ItemNo);
                    break;
                default:
                    orderedQuery = query.OrderBy(ln => ln.Sorting);
                    break;
            }

            var parents = orderedQuery.Where(ln => ln.ParentLineId == null).ToList();

            var sortedList = new List<LN>();
            foreach (var parent in parents)
            {
                sortedList.Add(parent);
                var grp = lineGroups.FirstOrDefault(g => g.Key == parent.Id);
                if (grp != null)
                    sortedList.AddRange(grp);
            }

            return sortedList;
        }

        /// <summary>
        /// Picks a list builder by filter, then sets EmptyListType from whether the header has any
        /// lines at all.
        /// </summary>
        public void RefreshList()
        {
            switch (SelectedFilter)
            {
                case FilterType.LicensePlates:
                    RefreshListLicensePlates();
                    break;
                case FilterType.Summary:
                    RefreshListSummary();
                    break;
                default:
                    RefreshListItemsAndSublines();
                    break;
            }
            EmptyListType = _docHelper.GetQueryFor(SelectedDocument).Any() ? EmptyListType.SelectedFilters
                                                                           : EmptyListType.Default;

        }

        /// <summary>
        /// The selection is remembered by Id, not by object, because the rebuild creates a new
        /// collection. Setting null first makes the setter run in full on the reselect, but it may
        /// also delete the previous line if it was an empty subline, in which case nothing is found
        /// and the selection stays empty.
        /// </summary>
        void RefreshListItemsAndSublines()
        {
            var selectedId = SelectedLine != null && SelectedLine.IsValid ? SelectedLine.Id : null;

            var query = _docHelper.GetQueryFor(SelectedDocument);
            if (!string.IsNullOrEmpty(ActionTypeFilter))
                query = query.Where(ln => ln.ActionType == ActionTypeFilter);

            var list = SetListFilter(query).ToList();
            list = SetListOrder(list);

            DocumentLines = new ObservableCollection<LN>(list);
            RaisePropertyChanged(nameof(DocumentLines));

            SelectedLine = null;
            SelectedLine = DocumentLines.FirstOrDefault(mv => mv.Id == selectedId);
        }

        /// <summary>
        /// Summary lists main lines that hold a quantity, plain lines before containers and each
        /// group by description. Bin, plate and line are cleared, so CanChangeQuantity refuses
        /// edits until a bin or plate is chosen again.
        /// </summary>
        void RefreshListSummary()
        {
            var query = _docHelper.GetQueryFor(SelectedDocument);
            if (!string.IsNullOrEmpty(ActionTypeFilter))
                query = query.Where(ln => ln.ActionType == ActionTypeFilter);

            var items = query.Where(ln => ln.ParentLineId == null).ToList();
            //We need to show only the parents with quantity > 0, order by Description
            items = items.Where(ln => ln.SelectedQuantity > 0).OrderBy(ln => ln.IsContainer).ThenBy(ln => ln.Description).ToList();

            SelectedBin = null;
            SelectedLicensePlate = null;
            SelectedLine = null;
            DocumentLines = new ObservableCollection<LN>(items);
            RaisePropertyChanged(nameof(DocumentLines));
        }

        void RefreshListLicensePlates()
        {
            var query = _docHelper.GetQueryFor(SelectedDocument);
            if (!string.IsNullOrEmpty(ActionTypeFilter))
                query = query.Where(ln => ln.ActionType == ActionTypeFilter);

            // Containers are sorted by description, and each is followed by its contents, also
            // sorted by description.
            var items = query.Where(ln => ln.IsContainer).ToList();
            items = items.OrderBy(ln => ln.Description).ToList();
            // The loop walks a copy because InsertRange changes the list, and IndexOf is read
            // again each time because earlier inserts shift positions.
            foreach (var licensePlate in items.ToList())
            {
                var contents = _lineHelper.GetContentsQueryFor(licensePlate).ToList().OrderBy(ln => ln.Description).ToList();

                //we insert the content list just below the container parent
                var parentIndex = items.IndexOf(licensePlate);
                items.InsertRange(parentIndex + 1, contents);
            }


            // As with the summary, bin, plate and line are cleared after the list is built.
            SelectedBin = null;
            SelectedLicensePlate = null;
            SelectedLine = null;
            DocumentLines = new ObservableCollection<LN>(items);
            RaisePropertyChanged(nameof(DocumentLines));
        }
        #endregion
        #endregion

        #region Other methods

        /// <summary>
        /// Editing requires the header to be assigned to the current user; subclasses may add
        /// conditions.
        /// </summary>
        public virtual bool DocumentCanBeEdited()
        {
            if (SelectedDocument == null)
                return false;

            return IsDocumentAssignedToThisUser();
        }

        /// <summary>
        /// Lockable only while no user is assigned to the header.
        /// </summary>
        public virtual bool DocumentCanBeLocked()
        {
            if (SelectedDocument == null)
                return false;

            return string.IsNullOrEmpty(SelectedDocument?.AssignedUserId);
        }

        /// <summary>
        /// True when the header is assigned to a user id other than the configured one.
        /// </summary>
        public virtual bool IsDocumentLockedByAnotherUser()
        {
            return !string.IsNullOrEmpty(SelectedDocument?.AssignedUserId)
                && !IsDocumentAssignedToThisUser();
        }

        /// <summary>
        /// Compares the configured connection user id with the header's assigned user; false
        /// without a header.
        /// </summary>
        public virtual bool IsDocumentAssignedToThisUser()
        {
            if(SelectedDocument == null)
                return false;

            return AppSettings.ConnectionSettings.UserId == SelectedDocument.AssignedUserId;
        }
        #endregion

        #region QuestionnaireManagement
        QuestionnaireHeader _selectedLineQuestionnaireHeader;
        public QuestionnaireHeader SelectedLineQuestionnaireHeader
        {
            get { return _selectedLineQuestionnaireHeader; }
            set
            {
                if (object.Equals(_selectedLineQuestionnaireHeader, value))
                    return;
                _selectedLineQuestionnaireHeader = value;
                RaisePropertyChanged();
            }
        }

        List<QuestionnaireLine> _selectedLineQuestionnaireLines;
        public List<QuestionnaireLine> SelectedLineQuestionnaireLines
        {
            get { return _selectedLineQuestionnaireLines; }
            set
            {
                if (Equals(SelectedLineQuestionnaireLines, value))
                    return;
                _selectedLineQuestionnaireLines = value;
                RaisePropertyChanged();
            }
        }

        List<QuestionAnswerViewModel> _selectedLineQuestionAnswers;
        public List<QuestionAnswerViewModel> SelectedLineQuestionAnswers
        {
            get { return _selectedLineQuestionAnswers; }
            set
            {
                if (Equals(SelectedLineQuestionAnswers, value))
                    return;
                _selectedLineQuestionAnswers = value;
                RaisePropertyChanged();
            }
        }
        bool _showEditLineButton;
        public bool ShowEditLineButton
        {
            get { return _showEditLineButton; }
            set
            {
                if (_showEditLineButton == value)
                    return;
                _showEditLineButton = value;
                RaisePropertyChanged();
            }
        }

        bool _hasLineQuestions;
        public bool HasLineQuestions
        {
            get { return _hasLineQuestions; }
            set
            {
                if (_hasLineQuestions == value)
                    return;
                _hasLineQuestions = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Reloads the selected line's questionnaire data. With no line only the answers are
        /// cleared; a line without a questionnaire clears header, questions and answers. Lines
        /// without tracking get only Default-scope questions. The edit button needs an editable
        /// document and a questionnaire code on the line.
        /// </summary>
        protected void UpdateQuestionnaireValuesForSelectedLine()
        {
            ShowEditLineButton = Editable && SelectedLine != null && !string.IsNullOrEmpty(SelectedLine.QuestionnaireCode);

            if (SelectedLine == null)
            {
                SelectedLineQuestionAnswers = null;
                return;
            }

            if (string.IsNullOrEmpty(SelectedLine.QuestionnaireCode))
            {
                SelectedLineQuestionnaireHeader = null;
                SelectedLineQuestionnaireLines = null;
                SelectedLineQuestionAnswers = null;
                return;
            }

            var questionnaireCode = SelectedLine.QuestionnaireCode;
            SelectedLineQuestionnaireHeader = _qHelper.GetHeader(questionnaireCode);
            SelectedLineQuestionnaireLines = SelectedLine.HasTracking ? _qHelper.GetQuestionnaireLines(questionnaireCode)
                                                                      : _qHelper.GetQuestionnaireLines(questionnaireCode).Where(ql => ql.QuestionScope == QuestionScope.Default).ToList();
            SelectedLineQuestionAnswers = _qHelper.GetQuestionAnswerViewModels(questionnaireCode, SelectedDocument, SelectedLine);
            HasLineQuestions = SelectedLineQuestionnaireLines != null && SelectedLineQuestionnaireLines.Count() > 0;
        }

        #region Edit Popup Handling
        bool _popupVisible;
        /// <summary>
        /// True from ShowEditLinePopup until the popup's Disappearing event;
        /// ShowEditLinePageCommand can't execute while it is set.
        /// </summary>
        public bool PopupVisible
        {
            get { return _popupVisible; }
            private set
            {
                if (_popupVisible == value)
                    return;
                _popupVisible = value;
                RaisePropertyChanged();
            }
        }

        EditLinePopup _editLinePopup;
        /// <summary>
        /// When already visible, only the buttons are refreshed. Otherwise a single popup instance
        /// is created once and reused, rebound to this instance, pushed onto the Rg.Plugins popup
        /// stack, and the buttons refreshed after the push.
        /// </summary>
        public async Task ShowEditLinePopup()
        {
            if (PopupVisible)
            {
                UpdateVisibleQuantityActions();
                return;
            }

            PopupVisible = true;

            if (_editLinePopup == null)
                _editLinePopup = new EditLinePopup();

            //There is a limitation with the popup where the bindings are not updated if the popup was previously set to visible=false
            _editLinePopup.BindingContext = null;
            _editLinePopup.BindingContext = this;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(_editLinePopup);

            // PopupVisible returns to false whenever the popup disappears, however it was closed.
            _editLinePopup.Disappearing += (s, e) => PopupVisible = false;

            UpdateVisibleQuantityActions();
        }

        /// <summary>
        /// Pops the top popup only while ours is marked visible.
        /// </summary>
        public async Task HideEditLinePopup()
        {
            if (PopupVisible)
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Stepping through lines with next and previous leaves the popup as it was; otherwise it
        /// follows ShouldShowEditLinePopup.
        /// </summary>
        async Task ShowOrHideEditLinePopupIfNecessary()
        {
            if (NavigatingThroughLines)
                return;

            if (ShouldShowEditLinePopup())
                await ShowEditLinePopup();
            else
                await HideEditLinePopup();
        }

        /// <summary>
        /// The popup appears only for a line with a questionnaire header, and only when its
        /// quantity can be changed now or its questionnaire is required and still pending.
        /// </summary>
        bool ShouldShowEditLinePopup()
        {
            if (SelectedLine == null)
                return false;

            if (SelectedLineQuestionnaireHeader == null)
                return false;

            return CanChangeQuantity(SelectedLine, showError: false) || SelectedLine.QuestionnaireStatus == QuestionnaireStatus.RequiredPending;
        }
        #endregion

        #endregion

        #region OtherUserInterfaceInteractionMethods

        #region Navigation
        bool _navigationInProcess;
        /// <summary>
        /// Guards against double navigation: each change re-evaluates the can-execute state of the
        /// listed commands.
        /// </summary>
        protected bool NavigationInProcess
        {
            get => _navigationInProcess;
            set
            {
                if (_navigationInProcess == value)
                    return;
                _navigationInProcess = value;
                RaisePropertyChanged();

                (GoToSettingsCommand as AsyncCommand)?.RaiseCanExecuteChanged();
                (GoToItemInfoCommand as AsyncCommand<LN>)?.RaiseCanExecuteChanged();
                (GoToBinContentsCommand as AsyncCommand)?.RaiseCanExecuteChanged();
                (GoToHeaderDetailsCommand as AsyncCommand)?.RaiseCanExecuteChanged();
                (ShowEditLinePageCommand as AsyncCommand)?.RaiseCanExecuteChanged();
                (SendToServerCommand as AsyncCommand)?.RaiseCanExecuteChanged();
                (AddLicensePlateCommand as AsyncCommand)?.RaiseCanExecuteChanged();
            }
        }

        protected async Task GoToSelectedItemInfo() => await GoToItemInfo(SelectedLine);

        /// <summary>
        /// No line, no navigation. The flag is set around the awaited push so the guarded buttons
        /// stay disabled while it runs.
        /// </summary>
        protected async Task GoToItemInfo(LN line)
        {
            if (line == null)
                return;

            NavigationInProcess = true;
            await GoToPage<ItemInfoViewModel>(line.ItemNo);
            NavigationInProcess = false;
        }

        /// <summary>
        /// Shows stock for the selected bin; does nothing without one.
        /// </summary>
        protected async Task GoToBinContents()
        {
            if (SelectedBin == null)
                return;

            NavigationInProcess = true;
            await GoToPage<StockInfoViewModel>(SelectedBin);
            NavigationInProcess = false;
        }

        /// <summary>
        /// The flag is raised even when the header has no questionnaire code, and cleared
        /// afterwards.
        /// </summary>
        protected async Task GoToDocumentQuestionnaire()
        {
            NavigationInProcess = true;
            if (!string.IsNullOrEmpty(SelectedDocument.QuestionnaireCode))
                await GoToPage<DocumentQuestionnaireViewModel>(SelectedDocument);

            NavigationInProcess = false;
        }

        /// <summary>
        /// The plate chosen on that page returns through ReverseInit into AddLicensePlate.
        /// </summary>
        protected async Task GoToSelectEmptyLicensePlatePage()
        {
            NavigationInProcess = true;
            if (AppSettings.LicensePlatesEnabled)
                await GoToPage<SelectEmptyLicensePlateViewModel>();
            NavigationInProcess = false;
        }
        #endregion

        #region LinesManagement
        /// <summary>
        /// Creates a subline for a scanned barcode, or returns null so the caller uses the parent.
        /// Null results: sublines disabled, no parent for the barcode, the barcode can't add
        /// quantity to it, the barcode still has tracking pending, or the new subline would differ
        /// from its parent in nothing.
        /// </summary>
        protected LN CreateSubline(Barcode barcode, LN parentLine = null)
        {
            if (!CanCreateSublines)
                return null;

            // When no parent is given, the first matching parent is searched. Tracking must match
            // exactly if this screen can't specify it.
            parentLine ??= _docHelper.FindFirstParentLineForBarcode(SelectedDocument, barcode, SelectedBin, SelectedLicensePlate, strictTrackingMatch: !CanSpecifyTracking, allowMultipleBinsPerLine: MultipleBinsPerLine, ActionTypeFilter);
            if (parentLine == null || !BarcodeHelper.CanAddQuantityToLine(parentLine, barcode))
                return null;

            var barcodeHasTracking = barcode.TrackingPending;
            // A subline is worth creating only if it carries something the parent can't: tracking
            // this screen can specify, a bin under multiple bins per line, or a license plate when
            // one is selected or the parent already has plate sublines.
            var sublineToCreateHasProperties = CanSpecifyTracking && barcode.HasLotOrSerialNo
                                               || MultipleBinsPerLine && CanChangeBin
                                               || AppSettings.LicensePlatesEnabled && (SelectedLicensePlate != null || _lineHelper.HasLicensePlateSublines(parentLine));

            if (barcodeHasTracking || !sublineToCreateHasProperties)
                return null;

            return parentLine != null ? CreateSubline(parentLine, barcode) : null;
        }

        /// <summary>
        /// Creates and selects a subline under parentLine for the current bin and plate. It returns
        /// null for a container parent and when neither a bin nor a plate is selected.
        /// </summary>
        LN CreateSubline(LN parentLine, Barcode barcode = null)
        {
            if (!CanCreateSublines
                || parentLine == null
                || parentLine.IsContainer
                || SelectedBin == null && SelectedLicensePlate == null)
                return null;

            // Parent totals are recomputed from sublines, so a parent without sublines that
            // already holds quantity would lose it; its quantity and bin are first moved into a
            // subline of their own. Example: parent holds 4 in bin A and bin B is selected: one
            // subline keeps 4 in A, a second empty one serves B.
            var sublineFromParent = !parentLine.HasSublines && parentLine.SelectedQuantity > 0 ? _lineHelper.CreateSubline(parentLine) : null;
            if (sublineFromParent != null)
            {
                sublineFromParent.SelectedQuantity = parentLine.SelectedQuantity;
                sublineFromParent.SelectedBinCode = parentLine.SelectedBinCode;
            }

            var subline = _lineHelper.CreateSubline(parentLine);

            if(subline == null)
                return null;

            // Both sublines are built from the same parent before either is stored, so the new
            // one's number is raised by one to stay apart from the one holding the parent's
            // quantity.
            if (sublineFromParent != null)
                subline.SublineNo++;

            // Tracking comes from the barcode only when this screen can specify tracking; the
            // expiration date is copied only when UpdateExpirationDateFromBarcode is set and
            // cleared otherwise.
            if (CanSpecifyTracking && barcode != null)
            {
                subline.LotNo = barcode.LotNo;
                subline.SerialNo = barcode.SerialNo;
                subline.ExpirationDate = UpdateExpirationDateFromBarcode ? barcode.ExpirationDate : null;
            }

            // With multiple bins per line the subline takes the selected bin, keeping the one it
            // was built with when no bin is selected.
            if (MultipleBinsPerLine)
            {
                subline.SelectedBinCode = (SelectedBin?.Code ?? subline.SelectedBinCode);
            }

            LN licensePlateLine = null;
            // The subline is tied to the plate, and the plate's own container line is fetched so
            // its HasContents can be set in the same transaction.
            if (SelectedLicensePlate != null)
            {
                subline.SelectedLicensePlateId = SelectedLicensePlate.Id;
                licensePlateLine = _docHelper.GetLicensePlate(SelectedDocument, SelectedLicensePlate.Id);
            }

            // One transaction stores the sublines and updates the parent; the parent's unlocked
            // tracking is blanked because tracking now lives on the sublines.
            _realm.Write(() =>
            {
                if (sublineFromParent != null)
                    _realm.Add(sublineFromParent);
                _realm.Add(subline);

                parentLine.HasSublines = true;
                if (!parentLine.LockedSerialNo)
                    parentLine.SerialNo = "";

                if (!parentLine.LockedLotNo)
                    parentLine.LotNo = "";

                if (licensePlateLine != null)
                    licensePlateLine.HasContents = true;
            });

            // Both inserts go right after the parent, the new subline last so it ends on top,
            // matching the highest-SublineNo-first order of SetListOrder. A parent missing from
            // the list gives index -1, so both go to the start.
            var index = DocumentLines.IndexOf(parentLine);
            if (sublineFromParent != null)
                DocumentLines.Insert(index + 1, sublineFromParent);
            DocumentLines.Insert(index + 1, subline);

            // Selecting it runs the SelectedLine setter, which recomputes limits, questions and
            // buttons for the new subline.
            SelectedLine = subline;
            return subline;
        }

        /// <summary>
        /// Removes a line, or resets a main line that still holds values. Server-known lines are
        /// recorded in the header's deleted lists; the parent's quantities are recomputed from the
        /// remaining sublines, then its questionnaire status and completion are updated and a
        /// single leftover subline is merged into it. Example: parent with sublines of 3 and 2;
        /// deleting the 2 leaves 3, and the last subline then merges into the parent.
        /// </summary>
        protected void DeleteLine(LN line)
        {
            if (line == null || !Editable)
                return;

            // DeleteLine doesn't remove a main line that holds a quantity, tracking or changed
            // bin; it resets it instead. Only a main line already at defaults reaches the deletion
            // checks.
            if (!line.IsSubline && !HasDefaultValues(line))
            {
                ClearParentLineValues(line);
                return;
            }

            if (!line.CanBeDeleted)
            {
                AlertHelper.ShowError(WarehouseStrings.CantDeleteDocumentLine);
                return;
            }

            var existingLineRemoved = false;
            // Captured before the write: once Realm removes the line its properties can no longer
            // be read.
            var selectedLineRemoved = SelectedLine?.Id == line.Id;

            LN mainline = _lineHelper.GetParentFor(line, DocumentLines);
            var licensePlateId = line.SelectedLicensePlateId;

            _realm.Write(() =>
            {
                // ServerEntryNo above 0 marks a line the server already has; containers go to the
                // deleted license plates list, other lines to the deleted lines list.
                if (line.ServerEntryNo > 0)
                {
                    if (line.IsContainer)
                        SelectedDocument.DeletedLicensePlates.Add(line.ServerEntryNo);
                    else
                        SelectedDocument.DeletedLines.Add(line.ServerEntryNo);
                    existingLineRemoved = true;
                }

                DocumentLines.Remove(line);
                _realm.Remove(line);

                if (mainline != null)
                {
                    mainline.SelectedQuantity = _lineHelper.GetQuantityInSublines(mainline);
                    mainline.SelectedQuantityBase = _lineHelper.GetQuantityBaseInSublines(mainline);
                    mainline.HasSublines = _lineHelper.HasSublines(mainline);
                }

                // The header is marked modified only for a server-known line, so deleting a
                // local-only line doesn't by itself make the header count as modified.
                if (existingLineRemoved)
                {
                    SelectedDocument.Modified = true;
                    if (mainline != null)
                        mainline.Modified = true;
                }
            });

            // Answers in the parent's scope are pruned against the sublines that remain.
            if (mainline != null)
                _qHelper.DeleteOrphanAnswers(areAnswerOfScope: mainline, pendingQuestionItems: _lineHelper.GetSublinesQuery(mainline).ToList());

            // The plate the line belonged to may now be empty, so its HasContents is recomputed.
            if (!string.IsNullOrEmpty(licensePlateId))
                UpdateHasContentsPropertyForLicensePlate(licensePlateId);

            if (selectedLineRemoved)
                SelectedLine = null;

            // Questionnaire status is refreshed only if unknown, completion is recomputed, and a
            // parent left with one subline absorbs it.
            if (mainline != null)
            {

                mainline.UpdateQuestionnaireStatus(onlyIfUnknown: true);
                _lineHelper.UpdateCompletedStatus(mainline);
                CollapseLastSublineIfNeeded(mainline);
            }
        }

        /// <summary>
        /// A line counts as untouched when it holds no quantity, its unlocked tracking numbers are
        /// blank, and its bin is unchanged or empty; locked tracking numbers are not considered.
        /// </summary>
        bool HasDefaultValues(LN line)
        {
            return line.SelectedQuantity == 0 &&
                    (line.LockedLotNo || line.LotNo == "") &&
                    (line.LockedSerialNo || line.SerialNo == "") &&
                    (line.SelectedBinCode == line.BinCode || line.SelectedBinCode == "");
        }

        /// <summary>
        /// Resets a main line: its sublines leave the list and Realm, quantity goes to 0, unlocked
        /// tracking is blanked, the bin returns to the line's BinCode, and Completed is true only
        /// if nothing was outstanding.
        /// </summary>
        void ClearParentLineValues(LN parentLine)
        {
            if (parentLine == null || parentLine.IsSubline)
                return;

            // A selected subline of this parent is deselected before its Realm object is removed,
            // so the setter never works on a removed line.
            if (SelectedLine != null && SelectedLine.ParentLineId == parentLine.Id)
                SelectedLine = null;

            var sublines = _lineHelper.GetSublinesQuery(parentLine);

            foreach (var subline in sublines.ToList())
            {
                var subLineToRemoveFromDocumentsLines = DocumentLines.FirstOrDefault(ln => ln.Id == subline.Id);
                if (subLineToRemoveFromDocumentsLines != null)
                    DocumentLines.Remove(subLineToRemoveFromDocumentsLines);
            }

            _realm.Write(() =>
            {
                // Sublines the server already knows about are reported as deleted too.
                foreach (var subline in sublines.ToList().Where(ln => ln.ServerEntryNo > 0))
                    SelectedDocument.DeletedLines.Add(subline.ServerEntryNo);

                _realm.RemoveRange(sublines);
                
                parentLine.SelectedQuantity = 0;
                parentLine.Completed = parentLine.QtyOutstanding == 0;

                if (!parentLine.LockedLotNo)
                    parentLine.LotNo = "";

                if (!parentLine.LockedSerialNo)
                    parentLine.SerialNo = "";

                parentLine.SelectedBinCode = parentLine.BinCode;
                parentLine.HasSublines = false;

                // A server-known parent is reported as deleted too, and its ServerEntryNo reset to
                // 0 so later deletes no longer treat it as server-known; Modified is set on both
                // parent and header.
                if (parentLine.ServerEntryNo > 0)
                {
                    (parentLine.IsContainer ? SelectedDocument.DeletedLicensePlates : SelectedDocument.DeletedLines).Add(parentLine.ServerEntryNo);
                    SelectedDocument.Modified = true;

                    parentLine.ServerEntryNo = 0;
                    parentLine.Modified = true;
                }
            });
        }
        /// <summary>
        /// When a parent line has only one subline left, that subline's bin and tracking
        /// values are moved to the parent and the subline is removed
        /// </summary>
        void CollapseLastSublineIfNeeded(LN parentLine)
        {
            // Runs only with exactly one subline left. Quantity isn't copied: DeleteLine, the only
            // caller, has already set the parent's quantity to the sublines' total. If that
            // subline was selected, the parent is selected afterwards.
            if (parentLine == null)
                return;

            var sublines = _lineHelper.GetSublinesQuery(parentLine);

            if (sublines.Count() != 1)
                return;

            var selectedLineToBeRemovedAfterUpdate = false;

            var lastSubline = sublines.FirstOrDefault();
            var lineToRemoveFromDocumentsLines = DocumentLines.FirstOrDefault(ln => ln.Id == lastSubline.Id);

            if (lineToRemoveFromDocumentsLines == SelectedLine)
            {
                selectedLineToBeRemovedAfterUpdate = true;
                if (sublines.Count() == 0)
                    return;
            }

            if (lineToRemoveFromDocumentsLines != null)
                DocumentLines.Remove(lineToRemoveFromDocumentsLines);

            _realm.Write(() =>
            {
                parentLine.SelectedBinCode = lastSubline.SelectedBinCode;
                parentLine.SerialNo = lastSubline.SerialNo;
                parentLine.LotNo = lastSubline.LotNo;
                parentLine.HasSublines = false;

                // A server-known subline is reported as deleted, and the parent, which now holds
                // its values, is sent again.
                if (lastSubline.ServerEntryNo > 0)
                {
                    SelectedDocument.DeletedLines.Add(lastSubline.ServerEntryNo);
                    SelectedDocument.Modified = true;
                    parentLine.Modified = true;
                }

                _realm.Remove(lastSubline);
            });

            if (selectedLineToBeRemovedAfterUpdate)
                SelectedLine = parentLine;
        }

        /// <summary>
        /// Decides which line a selected main line should become. Null keeps the main line:
        /// sublines disabled, already a subline, no bin under multiple bins and no plate to tell
        /// sublines apart, no sublines and already matching the current bin and plate, or empty
        /// with no sublines. Otherwise the subline with the current bin and plate is taken from the
        /// list, or created unless the parent is Completed. Example: parent holds 4 in bin A, bin B
        /// selected, gives a new subline for B.
        /// </summary>
        protected LN SelectOrCreateSublineIfRequired(LN parentLine)
        {
            if (!CanCreateSublines || parentLine.IsSubline)
                return null;

            var sublineToCreateHasProperties = MultipleBinsPerLine && SelectedBin != null
                                               || AppSettings.LicensePlatesEnabled && (SelectedLicensePlate != null || _lineHelper.HasLicensePlateSublines(parentLine));

            if (!sublineToCreateHasProperties)
                return null;

            if (!parentLine.HasSublines &&
                (parentLine.SelectedBinCode == (SelectedBin?.Code ?? ""))
                && (parentLine.SelectedLicensePlateId == (SelectedLicensePlate?.Id ?? "")))
                return null;

            if (parentLine.SelectedQuantity == 0 && !parentLine.HasSublines)
                return null;

            var selectedSubline = DocumentLines.FirstOrDefault(ln =>
                                        ln.ParentLineId == parentLine.Id &&
                                        (ln.SelectedBinCode == (SelectedBin?.Code ?? "")) &&
                                        (ln.SelectedLicensePlateId == (SelectedLicensePlate?.Id ?? "")));

            selectedSubline ??= (!parentLine.Completed) ? CreateSubline(parentLine) : null;

            return selectedSubline;
        }

        /// <summary>
        /// Scans are tried as bin, then license plate, then item, and the first that matches
        /// handles it. A document that can't be edited first offers a forced lock; declining, or a
        /// failed lock, shows CantEditDocument and ignores the scan.
        /// </summary>
        protected virtual async Task OnBarcodeReceived(Barcode barcode)
        {
            if (!Editable && !await AskUserToLockDocumentToContinue())
            {
                AlertHelper.ShowError(WarehouseStrings.CantEditDocument);
                return;
            }

            if (await HandleBinBarcode(barcode))
                return;

            if (await HandleLicensePlateBarcode(barcode))
                return;

            if (await BarcodeHelper.UpdateItemValues(barcode, SelectedDocument.DocType))
            {
                OnItemBarcodeRead(barcode);
                return;
            }

            // When an item does not require serial or lot tracking but the line does have an assigned serial/lot no
            // in RequisitionLine or Warehouse Receipt Line, the barcode is returned without item/track information.
            // In this case, we add the barcode to SelectedLine (if SelectedLine has tracking) or return an error.
            if (SelectedLine != null && SelectedItem != null)
            {
                if (SelectedItem.IsTrackingRequired(SelectedDocument.DocType, out var serialNoRequired, out var lotNoRequired)
                    && (!serialNoRequired || !lotNoRequired)) // We must check that tracking is not required to reject an entire remaining SerialNo or LotNo
                {
                    barcode.ItemNo = SelectedLine.ItemNo;
                    barcode.VariantCode = SelectedLine.VariantCode;
                    barcode.Description = SelectedLine.Description;

                    if (serialNoRequired)
                        barcode.SerialNo = barcode.Value;
                    else
                        barcode.LotNo = barcode.Value;

                    OnItemBarcodeRead(barcode);
                    return;
                }
            }

            AlertHelper.ShowError(WarehouseStrings.UnknownBarcode);
        }

        /// <summary>
        /// A barcode can be a bin only when bins are mandatory. A new bin closes the edit popup,
        /// refreshes bin contents under Take, and forces the filter to be rebuilt; true is returned
        /// even if the subclass check rejected the bin, so the scan isn't then treated as an item.
        /// </summary>
        protected async Task<bool> HandleBinBarcode(Barcode barcode)
        {
            var bin = ActiveLocation.BinMandatory ? BarcodeHelper.GetBin(barcode) : null;
            if (bin == null)//barcode is not bin
                return false;

            var changingSelectedBin = SelectedBin?.Code != bin.Code;
            if (changingSelectedBin && PopupVisible)
                await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();

            SelectedBin = bin;
            SelectedLicensePlate = null;
            if (SelectedAction == QuantityPanelActionType.Take)
                UpdateBinContents(SelectedBin);

            SetRecommendedBinFilter(forceReload: changingSelectedBin);
            return true;
        }

        /// <summary>
        /// A plate that is also a line of this document, within the action type, lets the user
        /// choose between that container line and the plate as target. Choosing the line switches
        /// to the plate list and selects it. Otherwise the bin follows the plate line's bin, the
        /// plate becomes the target, Take refreshes bin contents when StockWarning is set, and the
        /// filter is rebuilt.
        /// </summary>
        protected async Task<bool> HandleLicensePlateBarcode(Barcode barcode)
        {
            if (!AppSettings.LicensePlatesEnabled)
                return false;

            var lines = _docHelper.GetQueryFor(SelectedDocument);

            var licensePlate = await BarcodeHelper.GetLicensePlate(barcode, lines, SelectedBin);
            if (licensePlate == null)//not License Plate
                return false;

            var line = _docHelper.GetLicensePlate(SelectedDocument, licensePlate.Id);
            var lineSelected = false;
            if (line != null)
            {
                //If the container exists in the doc as a line Ask user which is desired, the LP only or its line
                if (ActionTypeFilter == null || line.ActionType == ActionTypeFilter)
                {
                    lineSelected = await AskUserIfTheyWantToSelectTheLicensePlateLine();
                }
            }

            if (lineSelected)
            {
                SelectedFilter = FilterType.LicensePlates;
                RefreshList();
                SelectedLicensePlate = null;
                SelectedLine = DocumentLines.FirstOrDefault(ln => ln.Id == line.Id);
            }
            else
            {
                if(line != null && SelectedBin?.Code != line.SelectedBinCode)
                {
                    var binHelper = new BinHelper();
                    // An empty bin code on the plate line clears the bin.
                    SelectedBin = string.IsNullOrEmpty(line.SelectedBinCode) ? null : binHelper.GetBin(line.SelectedBinCode);
                }

                SelectedLicensePlate = licensePlate;
                if (SelectedAction == QuantityPanelActionType.Take && SelectedBin != null && StockWarning)
                    UpdateBinContents(SelectedBin);

                SetRecommendedBinFilter(forceReload: true);
            }

            return true;
        }

        async Task<bool> AskUserIfTheyWantToSelectTheLicensePlateLine()
        {
            // The second option's wording depends on the action; only picking
            // SelectLicensePlateLine returns true.
            var askMessage = SelectedAction == QuantityPanelActionType.Place ? WarehouseStrings.SelectLicensePlateAsContainerPlace
                                                                             : WarehouseStrings.SelectLicensePlateAsContainerTake;
            var answer = await CoreMethods.DisplayActionSheet(WarehouseStrings.WhatDoYouWantToDo, WarehouseStrings.Cancel, null, WarehouseStrings.SelectLicensePlateLine, askMessage);
            return answer == WarehouseStrings.SelectLicensePlateLine;
        }

        /// <summary>
        /// Handles an item barcode: the document must contain the item, the list is narrowed to it,
        /// a bin or plate must be selected, then the line is found or created, selected, and given
        /// the scanned quantity and expiration date.
        /// </summary>
        protected virtual void OnItemBarcodeRead(Barcode barcode)
        {
            // The first check ignores tracking. The second, further down, matches tracking exactly
            // to decide which error applies.
            if (!_docHelper.ContainsItem(SelectedDocument, barcode, matchTracking: false, ActionTypeFilter))
            {
                AlertHelper.ShowError(WarehouseStrings.ProductNotFound);
                return;
            }

            // The list is narrowed before the bin check, so it stays filtered by the item even
            // when the scan is then refused.
            FilterListByItem(barcode.ItemNo);

            if (SelectedBin == null && SelectedLicensePlate == null)
            {
                AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
                return;
            }

            var line = FindOrCreateLineFor(barcode);

            // With no line and no line of matching tracking, the error is NoMore when tracking can
            // be specified here and the item's quantity is already complete, and
            // TrackingNumberNotFound otherwise.
            if (line == null && !_docHelper.ContainsItem(SelectedDocument, barcode, matchTracking: true, ActionTypeFilter))
                AlertHelper.ShowError(CanSpecifyTracking && _docHelper.IsQuantityForItemCompleted(SelectedDocument, barcode, ActionTypeFilter) ? WarehouseStrings.NoMore : WarehouseStrings.TrackingNumberNotFound);

            // The line is looked up again in the rebuilt collection, because the instance on
            // screen is what the setter and navigation compare by reference. A new subline that
            // was folded into its parent (the parent's other, empty subline was dropped on
            // selecting it) leaves the parent selected.
            SelectedLine = line == null ? null : line.IsValid ? DocumentLines.FirstOrDefault(ln => ln.Id == line.Id) : SelectedLine;
            if (SelectedLine != null)
            {
                AddQuantityOnBarcodeRead(barcode);
                UpdateExpirationDate(SelectedLine, barcode);
            }
        }

        /// <summary>
        /// Finds the line a scan should update. The first parent is edited directly when its
        /// tracking can be set from the barcode; without subline support or without a parent, the
        /// parent (possibly null) is returned. Otherwise an existing subline is reused when it has
        /// the same serial number or isn't complete, and a new subline is created, falling back to
        /// the parent when none can be.
        /// </summary>
        protected LN FindOrCreateLineFor(Barcode barcode)
        {
            var parentLine = _docHelper.FindFirstParentLineForBarcode(SelectedDocument, barcode, SelectedBin, SelectedLicensePlate, strictTrackingMatch: !CanSpecifyTracking, allowMultipleBinsPerLine: MultipleBinsPerLine, ActionTypeFilter);
            var editLineFromBarcode = CanEditLineFromBarcode(parentLine, barcode);
            if (!CanCreateSublines || parentLine == null || editLineFromBarcode)
            {
                if (editLineFromBarcode)
                    ApplyTracking(parentLine, barcode);
                return parentLine;
            }

            var sublineForBarcode = _docHelper.FindSublineForBarcode(SelectedDocument, barcode, SelectedBin, SelectedLicensePlate, ActionTypeFilter);
            
            var sameSerialNo = !string.IsNullOrEmpty(barcode.SerialNo) && barcode.SerialNo == sublineForBarcode?.SerialNo;
            if (sublineForBarcode != null && (sameSerialNo || !sublineForBarcode.Completed))
                return sublineForBarcode;

            return CreateSubline(barcode, parentLine) ?? parentLine;
        }

        /// <summary>
        /// Overwrites the line's serial and lot numbers with the barcode's, blank when missing. If
        /// the selected line's tracking changed, the values that depend on it are recomputed:
        /// questions, limit and buttons.
        /// </summary>
        void ApplyTracking(LN line, Barcode barcode)
        {
            if (line == null || barcode == null)
                return;

            var previousSerialNo = line.SerialNo ?? "";
            var previousLotNo = line.LotNo ?? "";

            _realm.Write(() =>
            {
                line.SerialNo = barcode.SerialNo ?? "";
                line.LotNo = barcode.LotNo ?? "";
            });

            var hasTrackingChanged = (line.SerialNo != previousSerialNo || line.LotNo != previousLotNo);
            if (line.Id == SelectedLine?.Id && hasTrackingChanged)
            {
                UpdateQuestionnaireValuesForSelectedLine();
                UpdateMaxQuantity();
                UpdateVisibleQuantityActions();
            }
        }

        /// <summary>
        /// A parent can be edited from a scan only with a bin selected, no sublines, the same item
        /// and variant, tracking the helper accepts, and either the same bin or no quantity yet, so
        /// a scan doesn't move existing quantity to another bin.
        /// </summary>
        bool CanEditLineFromBarcode(LN line, Barcode barcode)
        {
            if (line == null || barcode == null
                || SelectedBin == null || line.HasSublines)
                return false;

            if (line.ItemNo != barcode.ItemNo || line.VariantCode != barcode.VariantCode)
                return false;

            if (!_lineHelper.CanApplyTracking(line, barcode.SerialNo, barcode.LotNo))
                return false;

            if (SelectedBin.Code != line.SelectedBinCode && line.SelectedQuantity != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Only tracked lines take a scanned expiration date, and only when it differs from the
        /// stored one.
        /// </summary>
        protected void UpdateExpirationDate(LN line, Barcode barcode)
        {
            if (!UpdateExpirationDateFromBarcode)
                return;

            if (line == null || barcode == null)
                return;

            if (!line.HasTracking || !barcode.ExpirationDate.HasValue || line.ExpirationDate == barcode.ExpirationDate)
                return;

            _realm.Write(() =>
            {
                line.ExpirationDate = barcode.ExpirationDate;
            });
        }

        /// <summary>
        /// Adds a scan's quantity to the selected line through SelectedQuantity, so the checks of
        /// SetSelectedLineQuantity apply.
        /// </summary>
        protected void AddQuantityOnBarcodeRead(Barcode barcode)
        {
            if (SelectedLine == null && barcode == null)
                return;

            // The scan itself must carry the tracking: a lot or serial no assigned to the line is
            // no proof that this one was scanned.
            if (SelectedItem != null && SelectedItem.IsTrackingRequired(SelectedDocument.DocType, out var serialNoRequired, out var lotNoRequired))
            {
                if (serialNoRequired && string.IsNullOrEmpty(barcode.SerialNo))
                    return;

                if (lotNoRequired && string.IsNullOrEmpty(barcode.LotNo))
                    return;
            }

            // The new total comes from BarcodeHelper.AddQuantity, given the current quantity and
            // units per measure. Within MaxQuantity it is applied; otherwise the error repeats the
            // limit message when already at the maximum, or reports the scanned amount. Example: 3
            // held, limit 5, total 7, so the message reports 4.
            var quantityInBarcode = BarcodeHelper.AddQuantity(SelectedQuantity, SelectedLine.QtyPerUnitOfMeasure, barcode);
            if (quantityInBarcode <= MaxQuantity)
            {
                SelectedQuantity = BarcodeHelper.AddQuantity(SelectedQuantity, SelectedLine.QtyPerUnitOfMeasure, barcode);
                return;
            }

            AlertHelper.ShowError(SelectedQuantity == MaxQuantity ? MaxQuantityReachedMessage
                                                                  : string.Format(WarehouseStrings.CantAddQuantityInBarcode, MaxQuantityReachedMessage, quantityInBarcode - SelectedQuantity));
        }
        void ShowExcededWarningIfRequired(LN line, decimal originalQuantity)
        { 
            // Warns only when a change crosses the outstanding quantity, not on every later
            // increase. Example: outstanding 5; going from 5 to 6 warns, from 6 to 7 doesn't.
            if (originalQuantity <= line.QtyOutstanding && line.SelectedQuantity > line.QtyOutstanding)
                AlertHelper.ShowWarning(WarehouseStrings.ExcessQuantityEntered);
        }

        /// <summary>
        /// Checks run in order and the first failing one decides the result and, when showError is
        /// set, its message; the edit popup, the button states and SetSelectedLineQuantity all use
        /// it.
        /// </summary>
        protected virtual bool CanChangeQuantity(LN line, bool showError)
        {
            if (!Editable)
            {
                // For a non-editable document the message is the lock prompt when the header is
                // unassigned, the other-user message when someone else holds it, and
                // CantEditDocument otherwise.
                var lockMessage = IsDocumentLockedByAnotherUser() ? WarehouseStrings.CantEditDocumentAssignedToADifferentUser
                                                                  : WarehouseStrings.CantEditDocument;
                lockMessage = DocumentCanBeLocked() ? WarehouseStrings.LockDocumentToEditDocument : lockMessage;
                if (showError)
                    AlertHelper.ShowError(lockMessage);
                return false;
            }
            // Quantity changes need a bin or a plate to record them against.
            if (SelectedBin == null && SelectedLicensePlate == null)
            {
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.NoBinSelected);
                return false;
            }
            if (line == null)
            {
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.NoLineSelected);
                return false;
            }
            
            //For Serial numbered lines, a 'Take', a 'Place' operation or another barcode cannot be performed until fixing line quantity or deleting it
            if (!string.IsNullOrEmpty(line.SerialNo) && line.SelectedQuantity == 0)
            {
                // A serial numbered line with no quantity is blocked only when _lineHelper reports
                // its serial number as already assigned.
                if (_lineHelper.IsSerialNumberAlreadyAssigned(line))
                {
                    if (showError)
                        AlertHelper.ShowError(WarehouseStrings.SerialNoAlreadyAssigned);
                    return false;
                }
            }

            //Lines can change bin only if MultipleBins are enabled or the line is still empty
            if (!CanChangeBin && line.LineNo > 0)
            {
                if (line.BinCode != SelectedBin?.Code)
                {
                    if (showError)
                        AlertHelper.ShowError(WarehouseStrings.LineAssignedToADifferentBin);
                    return false;
                }

            }

            //Lines with sublines cannot be incremented
            if (!line.IsSubline && _lineHelper.HasSublines(line))
            {
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.CantSetQuantityToLineWithSublines);
                return false;

            }
            //If MB are not allowed a Quantity Change is only possible with the same selected bin and license plate
            if ((SelectedBin?.Code ?? "") != line.SelectedBinCode && line.SelectedQuantity > 0)
            {
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.CantChangeBinIfLineHasQuantity);
                return false;
            }
            if (SelectedLine.SelectedLicensePlateId != (SelectedLicensePlate?.Id ?? "") && SelectedLine.SelectedQuantity != 0)
            {
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.CantChangeLicensePlateIfLineHasQuantity);
                return false;
            }

            // A container can't be placed into itself, nor into another license plate.
            if (SelectedLine != null && SelectedLine.IsContainer)
            {
                if (SelectedLine.SerialNo == SelectedLicensePlate?.Id)
                {
                    if (showError)
                        AlertHelper.ShowError(WarehouseStrings.CantPlaceLicensePlateInsideItself);
                    return false;
                }
            }

            if (SelectedLine != null && SelectedLine.IsContainer && SelectedLicensePlate != null)
            {
                if (showError)
                    AlertHelper.ShowError(WarehouseStrings.CantPlaceLPNInsiderAnotherLPN);
                return false;
            }

            //If MB are not allowed a Quantity Change is only possible with the same bin as its parent's
            if (line.IsSubline && !MultipleBinsPerLine)
            {
                var parentSelectedBin = _lineHelper.GetParentFor(line, DocumentLines);
                if (parentSelectedBin == null)
                    parentSelectedBin = line;

                if ((SelectedBin?.Code ?? "") != line.SelectedBinCode && parentSelectedBin.SelectedQuantity > 0)
                {
                    if (showError)
                        AlertHelper.ShowError(WarehouseStrings.CantChangeBinIfLineHasQuantity);
                    return false;
                }
            }

            // Moving a container to the selected bin needs CanChangeSelectedBin to allow it for
            // its contents.
            if (line.IsContainer && SelectedBin != null)
            {
                if(!CanChangeSelectedBin(line, SelectedBin.Code))
                {
                    if (showError)
                        AlertHelper.ShowError(WarehouseStrings.CantChangeLicensePlateBinCode);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Enables the all-at-once buttons: under Take, TakeAll while below the limit and PlaceAll
        /// (back to 0) while something is held; under Place the roles swap. Example: Take with 2
        /// held of a limit of 5 enables both; with 5 held only PlaceAll.
        /// </summary>
        protected void UpdateVisibleQuantityActions()
        {
            if (SelectedAction == QuantityPanelActionType.Take)
            {
                TakeAllEnabled = CanChangeSelectedLineQuantity && SelectedQuantity < MaxQuantity;
                PlaceAllEnabled = CanChangeSelectedLineQuantity && SelectedQuantity > 0;
            }
            else
            {
                TakeAllEnabled = CanChangeSelectedLineQuantity && SelectedQuantity > 0;
                PlaceAllEnabled = CanChangeSelectedLineQuantity && SelectedQuantity < MaxQuantity;
            }
        }

        protected void UpdateMaxQuantity()
        {
            // Recomputes MaxQuantity and its message for the current line, action, bin and
            // tracking. Each blocking case sets the limit to 0 with its own message: no line, Take
            // without a bin, a required serial or lot number missing, or no stock at all.
            MaxQuantityReachedMessage = WarehouseStrings.NoMore;

            if (SelectedLine == null)
            {
                MaxQuantityReachedMessage = WarehouseStrings.NoLineSelected;
                MaxQuantity = 0;
                return;
            }

            if (SelectedAction == QuantityPanelActionType.Take && SelectedBin == null)
            {
                MaxQuantityReachedMessage = WarehouseStrings.NoBinSelected;
                MaxQuantity = 0;
                return;
            }

            if (SelectedItem != null && SelectedItem.IsTrackingRequired(SelectedDocument.DocType, out var serialNoRequired, out var lotNoRequired))
            {
                if (serialNoRequired && string.IsNullOrEmpty(SelectedLine.SerialNo))
                {
                    MaxQuantityReachedMessage = WarehouseStrings.ItemRequiresSerialNo;
                    MaxQuantity = 0;
                    return;
                }

                if (lotNoRequired && string.IsNullOrEmpty(SelectedLine.LotNo))
                {
                    MaxQuantityReachedMessage = WarehouseStrings.ItemRequiresLotNo;
                    MaxQuantity = 0;
                    return;
                }
            }

            // alreadyTaken is the part of the line's own maximum no longer outstanding. Example: a
            // main line with maximum 10 and 6 outstanding gives 4, so outstanding becomes 6 + 4 =
            // 10, the whole quantity the line may hold.
            var alreadyTaken = SelectedLine.MaxQuantity == 0 ? 0 : SelectedLine.MaxQuantity - SelectedLine.QtyOutstanding;
            OutstandingQuantity = SelectedLine.IsSubline ? _lineHelper.GetOutstandingQuantityForSubline(SelectedLine)
                                                         : SelectedLine.QtyOutstanding;
            var outstanding = OutstandingQuantity + alreadyTaken;

            decimal maxQuantity;
            if (SelectedAction == QuantityPanelActionType.Place)
            {
                // Placing is capped by the complementary available quantity when the subclass
                // checks taken quantities, otherwise by what is outstanding.
                maxQuantity = CheckTakenQuantityWhenPlacing ? _docHelper.GetComplementaryAvailableQuantity(SelectedDocument, SelectedLine)
                                                            : outstanding;
                if (maxQuantity < outstanding)
                    MaxQuantityReachedMessage = WarehouseStrings.CantPlaceMoreThanTaken;
            }
            else
            {
                // Taking is capped by stock; SelectedBin can't be null here, since Take without a
                // bin returned earlier.
                maxQuantity = GetQuantityAvailableForSelectedLine(outstanding, out var thereIsStockForItem);
                if (maxQuantity < outstanding)
                {
                    MaxQuantityReachedMessage = string.Format(WarehouseStrings.MaxStockReached, maxQuantity, SelectedLine.UnitOfMeasureCode);
                }
                if (outstanding > 0 && maxQuantity == 0)
                {
                    MaxQuantityReachedMessage = thereIsStockForItem ? WarehouseStrings.NoStockForThisVariantOrTracking
                                                                    : string.Format(WarehouseStrings.NoStockAvailable, SelectedLine.ItemNo, SelectedBin.Code);
                    MaxQuantity = 0;
                    return;
                }
            }

            // A serial number stands for a single unit, so the limit becomes 1.
            if (!string.IsNullOrEmpty(SelectedLine.SerialNo) && maxQuantity >= 1)
            {
                maxQuantity = 1;
                MaxQuantityReachedMessage = WarehouseStrings.SerialMaxQtyIsOne;
            }

            // The result doesn't exceed what the line may hold. Example: stock allows 8 and
            // outstanding is 5, so the limit is 5.
            MaxQuantity = Math.Min(maxQuantity, outstanding);
        }

        decimal GetQuantityAvailableForSelectedLine(decimal outstanding, out bool thereIsStockForItem)
        {
            // Returns 0 without a line, without a bin or plate, or for a plate in an empty bin;
            // thereIsStockForItem is false in those cases.
            if (SelectedLine == null)
            {
                thereIsStockForItem = false;
                return 0;
            }

            if (SelectedBin == null && SelectedLicensePlate == null)
            {
                thereIsStockForItem = false;
                return 0;
            }

            if(SelectedLicensePlate != null && SelectedLicensePlate.InEmptyBin)
            {
                thereIsStockForItem = false;
                return 0;
            }

            return GetQuantityAvailableForLine(SelectedLine, SelectedBin, SelectedLicensePlate, outstanding, out thereIsStockForItem);
        }

        decimal GetQuantityAvailableForLine(LN line, Bin bin, LicensePlate licensePlate, decimal outstanding, out bool thereIsStockForItem)
        {
            // Available quantity in the line's unit. If the bin's contents haven't been updated
            // and the line sits in its document bin, which is the bin asked about, the outstanding
            // quantity is trusted. Otherwise stock minus what this document already consumes there
            // is converted to the line's unit, and the line's own quantity in that bin is added
            // back. Example: 30 base in stock, 6 consumed, 12 per box: 24 / 12 = 2 boxes, plus 1
            // box held there = 3.
            var binCode = bin.Code;
            var licensePlateId = licensePlate?.Id ?? "";

            if (!bin.ContentsUpdated
                && line.BinCode == line.SelectedBinCode
                && line.BinCode == binCode)
            {
                thereIsStockForItem = true;
                return outstanding;
            }

            var handledQty = _docHelper.GetConsumedQuantityBase(SelectedDocument, line, binCode, licensePlateId);
            var binQty = GetStockAvailableInBin(SelectedLine, binCode, licensePlateId, out thereIsStockForItem);

            // A factor of 0 is read as 1 so the division below can't divide by zero.
            var qtyPerUOM = line.QtyPerUnitOfMeasure == 0 ? 1 : line.QtyPerUnitOfMeasure;

            var totalAvailable = binQty - handledQty;

            if (line.UsingBaseUnitOfMeasure)
            {
                if (line.SelectedBinCode == binCode)
                    totalAvailable += line.SelectedQuantityBase;

                return totalAvailable;
            }
            else
            {
                var maxQty = Math.Round(totalAvailable / qtyPerUOM, 5);
                if (line.SelectedBinCode == binCode)
                    maxQty += line.SelectedQuantity;

                return maxQty;
            }
        }

        public decimal GetStockAvailableInBin(IDocumentLine line, string binCode, string licensePlateId, out bool otherTrackingNumbersAvailable)
        {
            // Stock of the line's item and variant in a bin and plate, matched on lot and serial
            // number only where the item is tracked that way. Below compatibility version 70000,
            // or with no item found, both numbers are matched.
            var itemCanBeTracked = AppSettings.RemoteServerCompatibilityVersion >= 70000;
            var item = itemCanBeTracked ? _realm.Find<Item>(line.ItemNo) : null;
            bool itemHasLotNo = !itemCanBeTracked || (item?.LotWarehouseTracking ?? true);
            bool itemHasSerialNo = !itemCanBeTracked || (item?.SerialWarehouseTracking ?? true);

            var lotNo = itemHasLotNo ? line.LotNo : "";
            var serialNo = itemHasSerialNo ? line.SerialNo : "";

            var binHelper = new BinHelper();
            return binHelper.GetStockAvailableInBin(line.ItemNo, line.VariantCode, lotNo, serialNo, binCode, licensePlateId, out otherTrackingNumbersAvailable);
        }

        protected void SetSelectedLineQuantity(decimal quantity)
        {
            // Writes a new quantity after CanChangeQuantity, refusing anything over MaxQuantity
            // with its message and raising negatives to 0. The line is stamped with the current
            // bin and plate, the parent's totals are recomputed from its sublines, and a
            // container's move to another bin carries its contents along.
            if (SelectedLine == null || !CanChangeQuantity(SelectedLine, showError: true))
                return;

            if (quantity > MaxQuantity)
            {
                if (quantity < OutstandingQuantity && OutstandingQuantity < MaxQuantity)
                    quantity = OutstandingQuantity;
                AlertHelper.ShowError(MaxQuantityReachedMessage);
                return;
            }
            if (quantity < 0)
                quantity = 0;

            if (SelectedQuantity == quantity)
                return;

            // Captured before the write, which overwrites bin and plate: binChanged drives moving
            // container contents, the old plate id is needed to refresh its HasContents, and
            // parentQty feeds the exceed warning.
            var binChanged = (SelectedBin?.Code ?? "") != SelectedLine.SelectedBinCode;
            var previousLicensePlateId = SelectedLine.SelectedLicensePlateId;    
            var parentQty = ParentLine?.SelectedQuantity ?? SelectedLine.SelectedQuantity;
            _realm.Write(() =>
            {
                if(SelectedLine.UsingBaseUnitOfMeasure)
                    SelectedLine.SelectedQuantityBase = quantity;
                else
                    SelectedLine.SelectedQuantity = quantity;

                SelectedLine.SelectedBinCode = SelectedBin?.Code ?? "";
                SelectedLine.SelectedLicensePlateId = SelectedLicensePlate?.Id ?? "";
                SelectedLine.Modified = true;
                // For a subline, the parent's totals are rebuilt from all sublines and the parent
                // takes the current bin.
                if (ParentLine != null)
                {
                    ParentLine.SelectedQuantity = _lineHelper.GetQuantityInSublines(ParentLine);
                    ParentLine.SelectedQuantityBase = _lineHelper.GetQuantityBaseInSublines(ParentLine);
                    ParentLine.Modified = true;
                    ParentLine.SelectedBinCode = SelectedBin?.Code ?? "";
                }

                SelectedDocument.Modified = true;

                if (binChanged && SelectedLine.IsContainer)
                    UpdateBinForContainerLines(SelectedLine);
            });

            ShowExcededWarningIfRequired(ParentLine ?? SelectedLine, parentQty);

            if (previousLicensePlateId != SelectedLine.SelectedLicensePlateId)
            {
                UpdateHasContentsPropertyForLicensePlate(previousLicensePlateId);
                UpdateHasContentsPropertyForLicensePlate(SelectedLine.SelectedLicensePlateId);
            }

            // Questionnaire status is fully recomputed, and completion is judged on the parent
            // when there is one.
            SelectedLine.UpdateQuestionnaireStatus(onlyIfUnknown: false);
            _lineHelper.UpdateCompletedStatus(ParentLine ?? SelectedLine);
        }

        /// <summary>
        /// Each step goes through SelectedQuantity, so limit, bin and permission checks apply to
        /// single-unit changes too.
        /// </summary>
        protected void AddUnitToQuantity() => SelectedQuantity += 1;

        protected void RemoveUnitFromQuantity() => SelectedQuantity -= 1;

        /// <summary>
        /// Under Take this fills the line to MaxQuantity; under Place it empties the line.
        /// </summary>
        protected void TakeAll() => SelectedQuantity = SelectedAction == QuantityPanelActionType.Take ? MaxQuantity
                                                                                                      : 0;

        protected void PlaceAll()
        {
            /*
             * Using SelectedQuantity == 0 as a condition to set the maxQuantity was a mistake on placing action
             * because it could cause invalid input of unit of measures,
             * example: 
             * ExpectedReceiptQty = 10 PCS unit of measure
             * Contents an existing bin is 3 BOX unit of measure, if base unit of measure are BOX, total stock is 30 PCS
             * Now, if user places 2 BOX OutstandingQty = 4PCS;
             * Selected Quantity = CBU, maxQuantity = 10, so we were allowing to add 2 more CBU, the resulting
             * quantity could end up being bigger than OutstandingQuantity, and we allowed it.
             * 
             */
            var maxQuantity = OutstandingQuantity == 0 ? MaxQuantity : Math.Min(OutstandingQuantity, MaxQuantity);
            // With OutstandingQuantity 0 only MaxQuantity applies; otherwise the smaller wins,
            // e.g. 4 outstanding and a limit of 10 give 4. Under Take the line is emptied.
            SelectedQuantity = SelectedAction == QuantityPanelActionType.Take ? 0 : maxQuantity;
        }

        public void ToggleUnitOfMeasure()
        {
            // Switches the selected line between its own unit and the base unit, only where the
            // two differ; SelectedQuantity and UnitOfMeasureCode then read the other fields, and
            // the limit is recomputed in the new unit.
            if (!CanChangeUnitOfMeasure)
                return;

            if (SelectedLine == null || string.IsNullOrEmpty(SelectedLine.BaseUnitOfMeasureCode)
                                     || SelectedLine.UnitOfMeasureCode == SelectedLine.BaseUnitOfMeasureCode)
                return;
            
            _realm.Write(() => SelectedLine.UsingBaseUnitOfMeasure = !SelectedLine.UsingBaseUnitOfMeasure);

            RaisePropertyChanged(nameof(UnitOfMeasureCode));
            RaisePropertyChanged(nameof(SelectedQuantity));

            UpdateMaxQuantity();
        }

        protected void AddLicensePlate(LicensePlate licensePlate)
        {
            // Adds a plate as a container line; a plate already in the document is refused. Under
            // Place it targets the selected bin, under Take no bin. It appears in the current list
            // only if the filter is All or LicensePlates and its action type matches the current
            // action; either way it becomes the selected plate.
            var line = _docHelper.GetLicensePlate(SelectedDocument, licensePlate.Id);

            if (line != null)
            {
                AlertHelper.ShowError(WarehouseStrings.LicensePlateAlreadyInDocument);
                return;
            }

            var targetBin = SelectedAction == QuantityPanelActionType.Place ? SelectedBin?.Code : null;
            line = _docHelper.AddLicensePlate(SelectedDocument, licensePlate, targetBin);
            var actionLabel = SelectedAction == QuantityPanelActionType.Place ? App.OptionLabels.Place : App.OptionLabels.Take;
            if(SelectedFilter == FilterType.All || SelectedFilter == FilterType.LicensePlates)
            {
                if (actionLabel == line.ActionType)
                {
                    DocumentLines.Add(line);
                }
            }
            SelectedLicensePlate = licensePlate;
        }

        void UpdateBinForContainerLines(LN licensePlateLine)
        {
            // Moves each content line of a container to the container's selected bin, and their
            // parents too without multiple bins per line. Called inside SetSelectedLineQuantity's
            // write transaction, which these Realm property writes need.
            var selectedBinCode = licensePlateLine.SelectedBinCode;

            var contentsQuery = _lineHelper.GetContentsQueryFor(licensePlateLine);

            var contents = contentsQuery.ToList();
            foreach (LN line in contents)
            {
                line.SelectedBinCode = selectedBinCode;
                //Update main line when we are not using MB
                if (!MultipleBinsPerLine)
                {
                    var parentLine = _lineHelper.GetParentFor(line, DocumentLines);
                    if(parentLine != null)
                        parentLine.SelectedBinCode = selectedBinCode;
                }
                
            }
        }

        void UpdateHasContentsPropertyForLicensePlate(string licensePlateId)
        {
            // Recomputes whether a plate's container line still has contents; a plate with no line
            // in this document is ignored.
            if (string.IsNullOrEmpty(licensePlateId))
                return;

            var licensePlateLine = _docHelper.GetLicensePlate(SelectedDocument, licensePlateId);//license Plate
            if (licensePlateLine == null)
                return;
            var contentsQuery = _lineHelper.GetContentsQueryFor(licensePlateLine);

            _realm.Write(() =>
            {
                licensePlateLine.HasContents = contentsQuery.Any();
            });
        }
        
        bool CanChangeSelectedBin(LN licensePlateLine, string newBinCode)
        {
            // A container may change bin when bins may change, when the bin stays the same, or
            // when none of its contents has a document bin other than the new one.
            if (CanChangeBin)
                return true;

            //bin can be changed if the new bin code that we are trying to set is the same that is already set.
            if (licensePlateLine.SelectedBinCode == newBinCode)
                return true;

            var contents = _lineHelper.GetContentsQueryFor(licensePlateLine).ToList();
            foreach (LN line in contents)
            {
                if (!string.IsNullOrEmpty(line.BinCode) && line.BinCode != newBinCode)
                    return false;//cant change bin code because other contents belongs to different BinCode
            }

            return true;
        }

        void UpdateNavegationActions()
        {
            // Next and previous availability come from the selection's index. A selection missing
            // from the list gives index -1, so next is offered and leads to the first line.
            var selectedIndex = DocumentLines.IndexOf(SelectedLine);

            NextLineAvailable = SelectedLine != null 
                                && selectedIndex + 1 < DocumentLines.Count();

            PrevLineAvailable = SelectedLine != null
                                && selectedIndex > 0;

            (SelectNextLineCommand as Command)?.RaiseCanExecuteChanged();
            (SelectPreviousLineCommand as Command)?.RaiseCanExecuteChanged();
        }

        protected void SelectNextLine()
        {
            // NavigatingThroughLines is raised around the change so stepping doesn't open or close
            // the edit popup.
            if (SelectedLine == null)
                return;

            var nextIndex = DocumentLines.IndexOf(SelectedLine) + 1;

            if (nextIndex >= DocumentLines.Count())
                return;

            NavigatingThroughLines = true;
            SelectedLine = DocumentLines.ElementAt(nextIndex);
            NavigatingThroughLines = false;
        }

        protected void SelectPreviousLine()
        {
            if (SelectedLine == null)
                return;

            var prevIndex = DocumentLines.IndexOf(SelectedLine) - 1;

            if (prevIndex < 0)
                return;

            NavigatingThroughLines = true;
            SelectedLine = DocumentLines.ElementAt(prevIndex);
            NavigatingThroughLines = false;
        }
        #endregion

        #endregion
    }
}
