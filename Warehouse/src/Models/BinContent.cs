using System;
using System.Linq;

using Realms;

using Warehouse.Helpers;

using Warehouse.Services.Sync;

namespace Warehouse.Models
{
	/// <summary>
	/// Realm-stored bin content record, kept in sync with the business system. Every property
	/// carries Preserve so the linker does not strip members that Realm maps by reflection.
	/// </summary>
	public class BinContent : RealmObject, ISyncLocalModel
	{
		/// <summary>
		/// Realm needs a public parameterless constructor to create managed instances.
		/// </summary>
		public BinContent ()
		{
		}

		/// <summary>
		/// Nos. Item is an original table in NAV. All countries and variants are added by nesting
		///  the Variant codes into Nos. field with separator |
		/// </summary>
		/// <value>The Id.</value>
		[PrimaryKey]
		[Preserve(Conditional = false, AllMembers = true)]
		public string Id { get; set; }

		/// <summary>
		/// Code. Code on a Bin). is a original table in NAV. Value is nested with Zone code
		/// </summary>
		/// <value>The code of the BinCode.</value>
		[Indexed]
		[Preserve(Conditional = false, AllMembers = true)]
		public string BinCode { get; set; }

		/// <summary>
		/// Item No. on a BinContent record. Original table "Bin Content" in NAV.
		/// </summary>
		/// <value>The bin number.</value>
		[Indexed]
		[Preserve(Conditional = false, AllMembers = true)]
		public string ItemNo { get; set; }

		/// <summary>
		/// License Plate is a container unit the items can be transfered. Original table in NAV
		/// </summary>
		/// <value>The license plate.</value>
		[Indexed]
		[Preserve(Conditional = false, AllMembers = true)]
		public string LicensePlateId { get; set; } = "";

		/// <summary>
		/// Variant. The variant of the item. Original table "Bin Content" in NAV.
		/// </summary>
		/// <value>The variant code.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string VariantCode { get; set; } = "";

		/// <summary>
		/// Unit Of Measure. The unit of measure of the item. Original table "Bin Content" in NAV.
		/// </summary>
		/// <value>The unit of measure code.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string UnitOfMeasureCode { get; set; }

		/// <summary>
		/// Qty per Unit of Measure of the item. Original table "Bin Content" in NAV.
		/// </summary>
		/// <value>The quantity per unit U om.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public decimal QuantityPerUnitOfMeasure { get; set; }

		/// <summary>
		/// Description. Original table "Bin Content" in NAV.
		/// </summary>
		/// <value>The description.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string Description { get; set; }

		/// <summary>
		/// Lot Number. If enabled is setup in Item tracking group.  Original table "Bin Content" in NAV.
		/// </summary>
		/// <value>The lot no.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string LotNo { get; set; }

		/// <summary>
		/// Serial Number. If enabled is setup in Item tracking group.  Original table "Warehouse Entry" in NAV. 
		/// </summary>
		/// <value>The serial no.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string SerialNo { get; set; }

		/// <summary>
		/// Quantity. Quantity of the consolidated Item records (Quantity is summarized for all locations, zones, items, bins and lots) Original table in NAV: Bin Content
		/// </summary>
		/// <value>The quantity.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public decimal Quantity { get; set; }

		/// <summary>
		/// Quantity (Base).  Quantity of the consolidated Item records in Base Units. (Quantity is summarized for all locations, zones, items, bins and lots) Original table in NAV: Bin Content
		/// </summary>
		/// <value>The quantity base.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public decimal QuantityBase { get; set; }

		/// <summary>
		/// This is a client-side dummy property, not used by server.
		/// </summary>
		/// <value>The is container.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public bool IsContainer { get; set; } = false;

		/// <summary>
		/// This is a client-side dummy property, not used by server.
		/// </summary>
		/// <value>The modified.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public bool Modified { get; set; } = false;

		/// <summary>
		/// Location. A physical location where items are in a defined organization structure
		/// </summary>
		/// <value>The location code.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string LocationCode { get; set; }

		/// <summary>
		/// Column from Microsoft Dynamics. Represents "_SystemId" column in the database.
		/// </summary>
		/// <value>The system identifier.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public string SyncId { get; set; }

		/// <summary>
		/// Column from Microsoft Dynamics. Represents "%systemId:number%" column in the database.
		/// </summary>
		/// <value>The server entry no.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public int ServerEntryNo { get; set; } = 0;

		/// <summary>
		/// This is a client-side dummy property, not used by server.
		/// </summary>
		/// <value>The inside container.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public bool InsideContainer { get; set; } = false;

		/// <summary>
		/// Expiration Date. Expiration date on the item tracking code. Original table in NAV: Item Tracking Code. Available with BC Extension
		/// </summary>
		/// <value>The expiration date.</value>
		[Preserve(Conditional = false, AllMembers = true)]
		public DateTimeOffset? ExpirationDate { get; set; } = null;

		/// <summary>
		/// Created once and reused, so all samples come from one random sequence instead of
		/// reseeding on every call.
		/// </summary>
		private static Random _rnd = null;

		/// <summary>
		/// Builds a test entry for a random stored Item with random lot, serial and quantity. The
		/// result is not added to the store, so the caller must add it inside a write transaction.
		/// Variant and license plate stay empty strings, unit of measure stays null and
		/// QuantityBase stays 0.
		/// </summary>
		public static BinContent CreateRandom(string LocationCode, string BinCode)
		{
			if (_rnd == null)
			{
				_rnd = new Random();
			}



			string binCode = BinCode;
			string locationCode = LocationCode;

			var realm = Realm.GetInstance(App.RealmConfig);
			// Requires at least one Item in the store. With none, the upper bound is -1 and
			// Random.Next throws.
			int i = realm.All<Item>().Count() - 1;
			Item item = realm.All<Item>().ElementAt(_rnd.Next(0, i));

			// A new GUID is the primary key, so each sample becomes a new row and never replaces
			// existing content.
			var id = string.Format($"{Guid.NewGuid()}");

			// Lot and serial are numbers from 0 to 9998 stored as text and can repeat between
			// samples. Quantity can be 0.
			var newContent = new BinContent()
			{
				Description = item.Description,
				ItemNo = item.No,
				LotNo = _rnd.Next(0, 9999).ToString(),
				SerialNo = _rnd.Next(0, 9999).ToString(),
				Quantity = _rnd.Next(0, 9999),
				LocationCode = locationCode,
				BinCode = binCode,
				Id = id
			};

			return newContent;
		}
	}
}
