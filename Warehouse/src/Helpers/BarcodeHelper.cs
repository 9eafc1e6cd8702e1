/*
 * Turns scanned barcodes into bins, items or license plates by looking them up in the local Realm
 * database, downloading missing records through the app's services, and copying item, unit,
 * quantity and tracking values onto the Barcode object. UpdateItemValues is the main path: it
 * tries item barcodes, then items by number or GTIN, and finally treats the scan as a lot or
 * serial number for the item scanned just before it. That last step depends on the shared
 * _lastItemScanInfo, which each item scan sets, a failed item scan clears, and a recognized bin or
 * license plate also clears. AddQuantity and CanAddQuantityToLine then decide how much a scan adds
 * to a document line.
 */
using System;
using System.Linq;
using Realms;
using System.Threading.Tasks;
using Warehouse.Controls.BarcodeScanner;
using Warehouse.Models;
using Warehouse.Models.DocumentLines;
using Warehouse.Models.LicensePlates;
using Warehouse.Resources;
using Xamarin.Forms;

namespace Warehouse.Helpers
{
	public static class BarcodeHelper
	{
		/// <summary>
		/// Never set this to true without ensuring it is reset to false again, otherwise it could cause unexpected behavior on the registration page
		/// </summary>
		public static bool DisableTrackingWarnings { get; set; } = false;

		/// <summary>
		/// Opened once for the whole class; Realm instances are tied to the thread that opened
		/// them, so these methods must run on that thread.
		/// </summary>
		private static readonly Realm _realm;
		private static ItemScanInfo _lastItemScanInfo;
		/// <summary>
		/// Seconds within which a scan that is not an item can still be attached to the previous
		/// item scan.
		/// </summary>
		private static readonly int _multiBarcodeScanTimeout;

		static BarcodeHelper()
		{
			_multiBarcodeScanTimeout = 10;

			_realm = Realm.GetInstance(App.RealmConfig);
		}

		/// <summary>
		/// A barcode carrying a lot or serial number is never looked up as a bin; a found bin ends
		/// any pending multi-barcode item scan.
		/// </summary>
		public static Bin GetBin(Barcode barcode)
		{
			if (barcode == null)
			{
				return null;
			}

			var binHelper = new BinHelper();
			var bin = barcode.HasLotOrSerialNo ? null : binHelper.GetBin(barcode.Value);
			if (bin != null)
			{
				_lastItemScanInfo = null;
			}
			return bin;
		}

		/// <summary>
		/// Finds the item based off the barcode, and applies applicable values found on the barcode to the item. Ex if the barcode has a quantity
		/// encoded in it, the barcode object quantity value will be updated.
		/// </summary>
		/// <param name="barcode"></param>
		/// <param name="ignoreTrackingSetup"></param>
		/// <returns></returns>
		public static async Task<bool> UpdateItemValues(Barcode barcode, bool ignoreTrackingSetup = false)
		{
			return await UpdateItemValues(barcode, WarehouseDocType.Movement, ignoreTrackingSetup);
		}

		public static async Task<bool> UpdateItemValues(Barcode barcode, WarehouseDocType docType, bool ignoreTrackingSetup = false)
		{
			// True only when tracking is applied and the previous item scan happened at most 10
			// seconds ago.
			var activeLastItemScan = !ignoreTrackingSetup && _lastItemScanInfo != null && ((DateTime.Now - _lastItemScanInfo.ReadOn).TotalSeconds <= _multiBarcodeScanTimeout);
			// An item reference carries its own unit, so it is matched before the item's no or
			// GTIN, which stand for the base unit.
			var item = await FindItemBarcodeAndApplyValues(barcode, false) ?? FindItemAndApplyValues(barcode);
			if (item == null)
			{
				// Downloads the item barcode only when the scan cannot be attached to a recent
				// item; otherwise a local miss falls through to the append step.
				item = await FindItemBarcodeAndApplyValues(barcode, !activeLastItemScan);
			}
			if (item == null && activeLastItemScan)
			{
				TryAppendToLastItemScan(barcode, out item, docType);
			}
			if (item != null)
			{
				if (!ignoreTrackingSetup)
				{
					ApplyTrackingSetup(barcode, item, docType);
				}
				// Remembered so the next scan, such as a separate lot or serial barcode, can be
				// attached to this item.
				_lastItemScanInfo = new ItemScanInfo
				{
					Barcode = barcode,
					Item = item,
					ReadOn = DateTime.Now
				};
			}
			else
			{
				_lastItemScanInfo = null;
			}
			return item != null;
		}

		private static async Task<Item> FindItemBarcodeAndApplyValues(Barcode barcode, bool downloadIfNotFound)
		{
			if (barcode == null || barcode.MissingItemNo)
			{
				return null;
			}

			// Looks up by the decoded item number when the barcode has one, otherwise by the raw
			// scanned value, as the ItemBarcode primary key.
			var itemBarcodeLookupValue = string.IsNullOrEmpty(barcode.ItemNo) ? barcode.Value : barcode.ItemNo;
			var itemBarcode = _realm.Find<ItemBarcode>(itemBarcodeLookupValue) ?? (downloadIfNotFound ? await App.ServicesHelper.DownloadBarcode(barcode, true) : null);
			if (itemBarcode == null)
			{
				return null;
			}

			ApplyValues(barcode, itemBarcode);
			// ApplyValues has replaced barcode.ItemNo with the item barcode's item number, so this
			// finds the item it refers to.
			return _realm.Find<Item>(barcode.ItemNo) ?? await App.ServicesHelper.DownloadItem(barcode.ItemNo, true);
		}

		private static Item FindItemAndApplyValues(Barcode barcode)
		{
			if (barcode == null || barcode.MissingItemNo)
			{
				return null;
			}

			var lookupValue = string.IsNullOrEmpty(barcode.ItemNo) ? barcode.Value : barcode.ItemNo;
			// Falls back to a GTIN match, skipping items with an empty GTIN so a blank lookup
			// value cannot match them.
			var item = _realm.Find<Item>(lookupValue) ?? _realm.All<Item>().Where(it => it.GTIN != "" && it.GTIN == lookupValue).FirstOrDefault();
			if (item != null)
			{
				barcode.ItemNo = item.No;
				barcode.Description = item.Description;
				// A direct item or GTIN match means the base unit, so the unit code is blank and
				// one unit equals one base unit.
				barcode.UnitOfMeasureCode = "";
				barcode.QtyPerUnitOfMeasure = 1;
				// A barcode counts as a container only for a container item that also carries a
				// serial number.
				barcode.IsContainer = item.IsContainer && !string.IsNullOrEmpty(barcode.SerialNo);
				UpdateQuantity(barcode, item.BaseUOMInternationalStdCode);
			}
			return item;
		}

		private static void ApplyValues(Barcode barcode, ItemBarcode itemBarcode)
		{
			barcode.ItemNo = itemBarcode.ItemNo;
			barcode.VariantCode = itemBarcode.VariantCode ?? "";
			barcode.UnitOfMeasureCode = itemBarcode.UnitOfMeasureCode ?? "";
			barcode.QtyPerUnitOfMeasure = itemBarcode.QtyPerUnitOfMeasure;
			barcode.Description = GetDescription(barcode);
			if (AppSettings.LicensePlatesEnabled)
			{
				var item = _realm.Find<Item>(barcode.ItemNo);
				if (item != null)
				{
					barcode.IsContainer = item.IsContainer && !string.IsNullOrEmpty(barcode.SerialNo);
				}
			}
			UpdateQuantity(barcode, itemBarcode.InternationalStandardCode);
		}

		/// <summary>
		/// A weight replaces any quantity when the unit's standard code is the matching weight
		/// unit; otherwise a zero quantity falls back in turn to ItemCount, VariableItemCount,
		/// WeightKg and WeightPounds. Example: Quantity 0, ItemCount 0, VariableItemCount 5 gives
		/// 5.
		/// </summary>
		private static void UpdateQuantity(Barcode barcode, string standardUnitOfMeasureCode)
		{
			if (standardUnitOfMeasureCode == "KGM" && barcode.WeightKg > 0)
			{
				barcode.Quantity = barcode.WeightKg;
			}
			else if (standardUnitOfMeasureCode == "LBR" && barcode.WeightPounds > 0)
			{
				barcode.Quantity = barcode.WeightPounds;
			}

			if (barcode.Quantity == 0)
			{
				barcode.Quantity = barcode.ItemCount;
			}
			if (barcode.Quantity == 0)
			{
				barcode.Quantity = barcode.VariableItemCount;
			}
			if (barcode.Quantity == 0)
			{
				barcode.Quantity = barcode.WeightKg;
			}
			if (barcode.Quantity == 0)
			{
				barcode.Quantity = barcode.WeightPounds;
			}
		}

		private static string GetDescription(Barcode barcode)
		{
			if (string.IsNullOrEmpty(barcode.VariantCode))
			{
				return _realm.Find<Item>(barcode.ItemNo)?.Description;
			}
			// Variants are matched on both code and item number; no match gives an empty
			// description.
			return _realm.All<ItemVariant>().Where(iv => iv.Code == barcode.VariantCode && iv.ItemNo == barcode.ItemNo).FirstOrDefault()?.Description ?? "";
		}

		public static bool CanAddQuantityToLine(IDocumentLine line, Barcode barcode)
		{

			// Serials may push the line above one here, so each serial scan counts as one more
			// unit.
			var newQty = BarcodeHelper.AddQuantity(line.SelectedQuantity, line.QtyPerUnitOfMeasure, barcode, true);
			// An unchanged result means the scan adds nothing on its own (adding disabled, or a
			// zero quantity in Auto mode), so the line is only checked for room below its maximum.
			if (newQty == line.SelectedQuantity)
			{
				return line.SelectedQuantity < line.MaxQuantity;
			}
			else
			{
				return newQty <= line.MaxQuantity;
			}
			
		}

		public static decimal AddQuantity(decimal currentValue, decimal qtyPerUnitOfMeasure, Barcode barcode, bool serialsCanGoOverOne = false)
		{
			if (AppSettings.AddingUnitsOnBarcode == AddUnitOnBarcodeOption.None)
			{
				return currentValue;
			}

			// With serialsCanGoOverOne false, a serial-numbered scan always sets the quantity to 1
			// instead of adding.
			if (!string.IsNullOrEmpty(barcode.SerialNo))
			{
				// Don't add qty if there is a serial no, unless serials can go over one. The user must either create new lines by scanning multiple barcodes with unique serial nos,
				// or by explicity editing the document line and modifying the serial no and the selected quantity.
				return serialsCanGoOverOne ? currentValue + 1 : 1;
			}

			if (barcode.Quantity == 0 && AppSettings.AddingUnitsOnBarcode == AddUnitOnBarcodeOption.Auto)
			{
				// Don't add qty if qty is 0 and the option is set to auto
				return currentValue;
			}

			if (barcode.Quantity == 0 && barcode.UnitOfMeasureCode == "")
			{
				// If qty is 0 and unit of measure is blank, just add 1.
				return currentValue + 1;
			}
			// A scan with a unit but no quantity counts as one of that unit.
			var qty = barcode.Quantity == 0 ? 1 : barcode.Quantity;
			// The quantity has to be scaled to the same unit of measure as the document line.
			if (qtyPerUnitOfMeasure != barcode.QtyPerUnitOfMeasure)
			{
				// Example: a line at 2 with 1 base unit per line unit, scanning 3 boxes of 12,
				// gives 2 + 3 * 12 / 1 = 38.
				return currentValue + qty * barcode.QtyPerUnitOfMeasure / qtyPerUnitOfMeasure;
			}
			return currentValue + qty;
		}

		public static async Task<LicensePlate> GetLicensePlate<LN>(Barcode barcode, IQueryable<LN> docLines, Bin bin) where LN : RealmObject, IDocumentLine
		{
			if (!AppSettings.LicensePlatesEnabled)
			{
				return null;
			}

			// A license plate is identified by the serial number when the barcode has one,
			// otherwise by the raw value.
			var licensePlateId = string.IsNullOrEmpty(barcode.SerialNo) ? barcode.Value : barcode.SerialNo;
			LicensePlate licensePlate = null; 
			// A plate already on a container line of the document is fetched whether or not it is
			// in the given bin.
			if (docLines != null && docLines.FirstOrDefault(ln => ln.SerialNo == licensePlateId && ln.IsContainer) != null)
			{
				licensePlate = await GetOrDownloadLicensePlate(licensePlateId);
			}
			if (licensePlate == null)
			{
				licensePlate = await GetLicensePlate(barcode, bin);
			}
			if (licensePlate != null)
			{
				_lastItemScanInfo = null;
			}

			return licensePlate;
		}

		/// <summary>
		/// Without a bin, no plate is returned; a plate is only accepted when the bin's contents
		/// include it as a container.
		/// </summary>
		public static async Task<LicensePlate> GetLicensePlate(Barcode barcode, Bin bin)
		{
			if (bin == null || !AppSettings.LicensePlatesEnabled)
			{
				return null;
			}

			var licensePlateId = string.IsNullOrEmpty(barcode.SerialNo) ? barcode.Value : barcode.SerialNo;
			var binHelper = new BinHelper();
			var isLicensePlateInBin = binHelper.GetLicensePlateBinContent(bin.Code, licensePlateId, bin.LocationCode) != null;
			return isLicensePlateInBin ? await GetOrDownloadLicensePlate(licensePlateId) : null;
		}
		
		private static async Task<LicensePlate> GetOrDownloadLicensePlate(string licensePlateId)
		{
			return _realm.Find<LicensePlate>(licensePlateId) ?? await App.ServicesHelper.DownloadLicensePlate(licensePlateId);
		}

		private static void ApplyTrackingSetup(Barcode barcode, Item item, WarehouseDocType docType)
		{
			if (!AppSettings.TrackingSetupAvailable || item == null || barcode == null)
			{
				return;
			}
			// Reset first so a barcode re-checked after its tracking arrives is no longer marked
			// as waiting.
			barcode.TrackingPending = false;
			item.IsTrackingRequired(docType, out var serialNoRequired, out var lotNoRequired);
			if (!serialNoRequired)
			{
				ClearSerialNo(barcode);
			}
			if (!lotNoRequired)
			{
				ClearLotNo(barcode);
			}

			// The lot number is checked before the serial number, so at most one waiting warning
			// is shown per scan.
			if (lotNoRequired && string.IsNullOrEmpty(barcode.LotNo))
			{
				barcode.TrackingPending = true;
				if (!DisableTrackingWarnings)
				{
					AlertHelper.ShowWarning(WarehouseStrings.WaitingForLotNo, true);
				}
			}
			else if (serialNoRequired && string.IsNullOrEmpty(barcode.SerialNo))
			{
				barcode.TrackingPending = true;
				if (!DisableTrackingWarnings)
				{
					AlertHelper.ShowWarning(WarehouseStrings.WaitingForSerialNo, true);
				}
			}

		}

		private static void ClearSerialNo(Barcode barcode)
		{
			if (string.IsNullOrEmpty(barcode.SerialNo))
			{
				return;
			}
			barcode.SerialNo = "";
			AlertHelper.ShowWarning(WarehouseStrings.SerialNoIgnored, true);
			// Dropping the serial number also resets the quantity to a single unit.
			barcode.Quantity = 1;
		}

		private static void ClearLotNo(Barcode barcode)
		{
			if (string.IsNullOrEmpty(barcode.LotNo))
			{
				return;
			}
			barcode.LotNo = "";
			AlertHelper.ShowWarning(WarehouseStrings.LotNoIgnored, true);
		}

		private static void TryAppendToLastItemScan(Barcode barcode, out Item item, WarehouseDocType docType)
		{
			item = null;
			if (barcode == null || _lastItemScanInfo == null)
			{
				return;
			}
			var previousBarcode = _lastItemScanInfo.Barcode;
			var previousItem = _lastItemScanInfo.Item;

			// A scan that identifies its own item is never merged into the previous scan.
			if (barcode.IncludesEncodedData && !barcode.MissingItemNo)
			{
				return;
			}

			// If the barcode doesn't have an item no, but does have encoded data, append the previous barcode, but keep the current encoded data
			if (barcode.MissingItemNo && barcode.IncludesEncodedData)
			{
				ApplyPreviousBarcode(barcode, previousBarcode);
				item = previousItem;
				return;
			}

			// A plain scan fills the previous item's missing lot number first; only when that lot
			// is already set, or no lot is required, does it become the serial number. Without a
			// required lot or serial the scan stays unmatched.
			if (!barcode.IncludesEncodedData && previousItem.IsTrackingRequired(docType, out var serialNoRequired, out var lotNoRequired))
			{
				if (lotNoRequired && string.IsNullOrEmpty(previousBarcode.LotNo))
				{
					ApplyPreviousBarcode(barcode, previousBarcode);
					barcode.LotNo = barcode.Value;
					item = previousItem;
					return;
				}
				if (serialNoRequired)
				{
					ApplyPreviousBarcode(barcode, previousBarcode);
					barcode.SerialNo = barcode.Value;
					item = previousItem;
					return;
				}
			}
		}

		/// <summary>
		/// The item number is always taken from the previous scan; every other field is copied only
		/// where the new barcode is empty or zero, so values decoded from the new scan win.
		/// </summary>
		private static void ApplyPreviousBarcode(Barcode barcode, Barcode previous)
		{
			barcode.ItemNo = previous.ItemNo;
			barcode.ExpirationDate = barcode.ExpirationDate ?? _lastItemScanInfo.Barcode.ExpirationDate;
			if (string.IsNullOrEmpty(barcode.Description))
			{
				barcode.Description = previous.Description;
			}
			if (string.IsNullOrEmpty(barcode.LotNo))
			{
				barcode.LotNo = previous.LotNo;
			}
			if (string.IsNullOrEmpty(barcode.SerialNo))
			{
				barcode.SerialNo = previous.SerialNo;
			}
			if (string.IsNullOrEmpty(barcode.VariantCode))
			{
				barcode.VariantCode = previous.VariantCode;
			}
			if (string.IsNullOrEmpty(barcode.UnitOfMeasureCode))
			{
				barcode.UnitOfMeasureCode = previous.UnitOfMeasureCode;
			}
			if (barcode.ItemCount == 0)
			{
				barcode.ItemCount = previous.ItemCount;
			}
			if (barcode.QtyPerUnitOfMeasure == 0)
			{
				barcode.QtyPerUnitOfMeasure = previous.QtyPerUnitOfMeasure;
			}
			if (barcode.Quantity == 0)
			{
				barcode.Quantity = previous.Quantity;
			}
			if (barcode.VariableItemCount == 0)
			{
				barcode.VariableItemCount = previous.VariableItemCount;
			}
			if (barcode.WeightKg == 0)
			{
				barcode.WeightKg = previous.WeightKg;
			}
			if (barcode.WeightPounds == 0)
			{
				barcode.WeightPounds = previous.WeightPounds;
			}
		}
	}
}
