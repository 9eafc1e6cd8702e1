/*
 * Three filter button states; NoFilter is zero, so it is the default value.
 */
#nullable enable

namespace Warehouse.Controls;

public enum FilterButtonStatus
{
    NoFilter,
    FilterSelected,
    ClearFilter
}
