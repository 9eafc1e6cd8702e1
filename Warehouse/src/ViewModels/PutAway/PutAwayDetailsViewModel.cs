/*
 * Put-away details screen built on the generic document details view model, where the quantity
 * panel switches between Take and Place. Sublines, several bins per line and bin changes are
 * allowed only while placing. The active location's PutawayRequiresTake setting decides whether
 * the Take step is offered and whether placed quantities are checked against taken ones.
 */
using Warehouse.Controls;
using Warehouse.Helpers;
using Warehouse.Models;
using Warehouse.Models.DocumentHeaders;
using Warehouse.Models.DocumentLines;
using Warehouse.Resources;
using System.Threading.Tasks;

namespace Warehouse.ViewModels.PutAway
{
	public class PutAwayDetailsViewModel : DocumentDetailsBaseViewModel<PutAwayHeader, PutAwayLine>
	{
		/// <summary>
		/// Tracking can be specified only on documents of type InvtPutAway; with no selected
		/// document it is false.
		/// </summary>
		protected override bool CanSpecifyTracking => SelectedDocument != null &&
														SelectedDocument.DocType == WarehouseDocType.InvtPutAway;
		protected override bool CanCreateSublines => SelectedAction == QuantityPanelActionType.Place;
		/// <summary>
		/// The unit of measure can be changed only when the selected line is not already in its
		/// base unit.
		/// </summary>
		public override bool CanChangeUnitOfMeasure => 
			SelectedLine != null && SelectedLine.UnitOfMeasureCode != SelectedLine.BaseUnitOfMeasureCode;
		
		protected override bool MultipleBinsPerLine => 
			SelectedAction == QuantityPanelActionType.Place;
		
		protected override bool CanChangeBin => SelectedAction == QuantityPanelActionType.Place;

		protected override bool CheckTakenQuantityWhenPlacing => ActiveLocation.PutawayRequiresTake;

		public bool ButtonActionVisibility => ActiveLocation.PutawayRequiresTake;

		public override OrderType SelectedOrder { get => (OrderType)AppSettings.SelectedSortingPutAway; set => AppSettings.SelectedSortingPutAway = (int)value; }

		public override string ActionTypeFilter
		{
			get
			{
				return SelectedAction == QuantityPanelActionType.Place ? OptionLabels.Place : OptionLabels.Take;
			}
		}

		public override HeaderPrintingOptions HeaderPrintingOptions => PrintingOptions.PutawayHeader;

		public override LinePrintingOptions LinePrintingOptions => PrintingOptions.PutawayLine;

		public PutAwayDetailsViewModel()
		{
			// ActiveLocation is read during construction: locations that require a take start in
			// Take mode, and all others start in Place mode.
			SelectedAction = ButtonActionVisibility ? QuantityPanelActionType.Take : QuantityPanelActionType.Place;
		}

		protected override async Task GoToHeaderDetails()
		{
			NavigationInProcess = true;
			await GoToPage<PutAwayHeaderDetailsViewModel>(SelectedDocument);
			NavigationInProcess = false;
		}

		protected override bool CheckThatBinCanBeUsedAndShowErrorIfNot(Bin bin)
		{
			// A null bin, a bin that allows put-away, or any bin in Take mode passes; placing into
			// a bin without put-away shows an error and refuses the bin.
			if (bin == null || bin.PutAway || SelectedAction == QuantityPanelActionType.Take)
				return true;

			AlertHelper.ShowError(WarehouseStrings.NoPutAwayAllowed);
			return false;
		}
	}
}
