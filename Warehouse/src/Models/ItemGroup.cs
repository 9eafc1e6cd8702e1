/*
 * Groups lines by item number and variant, with a display label and a comparer for use as a
 * dictionary or Distinct key.
 */
using System.Collections.Generic;

namespace Warehouse.Models
{
	public class ItemGroup
    {
        public string ItemNo { get; set; }
        public string VariantCode { get; set; } = "";


        public string DisplayName
        {
            get
            {
                return $"{ItemNo}  {VariantCode}";
            }
        }

    }

    /// <summary>
    /// Two groups are equal when both ItemNo and VariantCode match, and equal groups join to the
    /// same hash string.
    /// </summary>
    public class ItemGroupComparer : IEqualityComparer<ItemGroup>
    {
        public bool Equals(ItemGroup a, ItemGroup b)
        {
            return (a.ItemNo == b.ItemNo) && (a.VariantCode == b.VariantCode);

        }

        public int GetHashCode(ItemGroup ig)
        {
            return (ig.ItemNo + "::" + ig.VariantCode).GetHashCode();
        }
    }
}
