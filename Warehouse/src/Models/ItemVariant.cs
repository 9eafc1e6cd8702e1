/*
 * A Realm-persisted item variant keyed by Id, with ItemNo indexed so variants can be queried per
 * item, marked as a local sync model.
 */
using Realms;
using Warehouse.Services.Sync;

namespace Warehouse.Models
{
	public class ItemVariant : RealmObject, ISyncLocalModel
	{
		[PrimaryKey]
		public string Id { get; set; }
		[Indexed]
		public string ItemNo { get; set; }
		public string Code { get; set; }
		public string Description { get; set; }
		public bool Modified { get; set; }
		public string SyncId { get; set; }
		public int ServerEntryNo { get; set; }
	}
}
