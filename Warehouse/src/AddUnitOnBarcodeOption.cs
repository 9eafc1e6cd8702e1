/*
 * Three choices, None, Always and Auto; None is zero, so it is the default.
 */
namespace Warehouse
{
    public enum AddUnitOnBarcodeOption
    {
        None,
        Always,
        Auto,
    }
}
