/*
 * Two quantity panel actions, Take and Place; Take is zero, the default value.
 */
#nullable enable

namespace Warehouse.Controls;

public enum QuantityPanelActionType
{
    Take,
    Place
}
