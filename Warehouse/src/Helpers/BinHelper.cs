/*
 * Answers bin and bin-content questions from the local Realm database, scoping each query to a
 * location that defaults to the active one. The query methods build on GetBinContentsQuery, adding
 * item, tracking or license plate filters, and GetStockAvailableInBin totals the matches.
 */
using System.Collections.Generic;
using System.Linq;
using Realms;
using Warehouse.Models;

namespace Warehouse.Helpers
{
	public class BinHelper
	{
		private readonly Realm _realm = Realm.GetInstance(App.RealmConfig);

		public Bin GetBin(string code)
		{
			return GetBin(AppSettings.ActiveLocationCode, code);
		}

		public Bin GetBin(string locationCode, string binCode)
		{
			// Bins are stored under a composite key of location code and bin code joined by a
			// colon.
			var key = $"{locationCode}:{binCode}";
			return _realm.Find<Bin>(key);
		}

		public IQueryable<BinContent> GetBinContentsQuery(Bin bin)
		{
			return GetBinContentsQuery(bin.Code, bin.LocationCode, null);
		}

		public IQueryable<BinContent> GetBinContentsQuery(string binCode, string locationCode = null, string licensePlateId = null)
		{
			locationCode = locationCode ?? AppSettings.ActiveLocationCode;
			var query = _realm.All<BinContent>().Where(bc => bc.BinCode == binCode && bc.LocationCode == locationCode);
			// A null plate id means contents in and outside any plate are all returned.
			if (licensePlateId != null)
			{
				query = query.Where(bc => bc.LicensePlateId == licensePlateId);
			}
			return query;
		}


		public List<BinContent> GetBinContentsForItem(
			string binCode,
			string licensePlateId,
			string itemNo,
			string locationCode = null)
		{
			return GetBinContentsQuery(binCode, locationCode, licensePlateId).Where(bc => bc.ItemNo == itemNo).ToList();
		}


		public List<BinContent> GetBinContentsForItem(
			string binCode,
			string itemNo,
			string variantCode,
			string lotNo,
			string serialNo,
			string licensePlateId = null,
			string locationCode = null)
		{
			// Nulls become empty strings so a missing variant, lot or serial matches contents
			// stored with empty values.
			variantCode = variantCode ?? "";
			lotNo = lotNo ?? "";
			serialNo = serialNo ?? "";
			return GetBinContentsQuery(binCode, locationCode, licensePlateId)
				.Where(bc => bc.ItemNo == itemNo && bc.VariantCode == variantCode && bc.LotNo == lotNo && bc.SerialNo == serialNo)
				.ToList();
		}

		public BinContent GetLicensePlateBinContent(string binCode, string licensePlateId, string locationCode = null)
		{
			return GetBinContentsQuery(binCode, locationCode).FirstOrDefault(bc => bc.SerialNo == licensePlateId && bc.IsContainer);
		}

		public decimal GetStockAvailableInBin(
			string itemNo,
			string variantCode,
			string lotNo,
			string serialNo,
			string binCode,
			string licensePlateId,
			out bool otherTrackingNumbersAvailable)
		{
			var itemBinContentsEmpty = GetBinContentsForItem(binCode, licensePlateId, itemNo);
			// Sums raw quantities across every variant, lot and serial of the item in this bin and
			// plate.
			var negativeInventory = itemBinContentsEmpty.Sum(bc => bc.Quantity) > 0;
			// Converts to base units; example: 2 boxes of 12 count as 24.
			var stockAvailableInBin = itemBinContentsEmpty.Where(bc => bc.LotNo == (lotNo ?? "")
													   && bc.SerialNo == (serialNo ?? "")
													   && bc.VariantCode == (variantCode ?? ""))
												.Sum(bc => bc.Quantity * bc.QuantityPerUnitOfMeasure);
			// True when the item has stock here under other tracking values but none under the
			// requested combination.
			otherTrackingNumbersAvailable = negativeInventory && stockAvailableInBin == 0;
			return stockAvailableInBin;
		}
	}
}
