/*
 * Five label width options; XSmall is declared last, so numeric values don't follow size.
 */
#nullable enable

namespace Warehouse.Controls.TableViewCells
{
    public enum CustomCellLabelWidth
    {
        Auto,
        Small,
        Medium,
        Big,
        XSmall
    }
}
