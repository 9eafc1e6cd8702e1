/*
 * Pairs a language identifier with its display name; not a Realm object.
 */
namespace Warehouse.Models
{
	public class Language
	{
		public LanguageId Id { get; set; }
		public string Name { get; set; }
	}
}
