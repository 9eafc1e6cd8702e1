/*
 * Lists the comparison kinds an OData filter can express, including Contains.
 */
namespace Warehouse.Services.Nav.OData
{
    public enum ODataFilterType
    {
        Equal,
        NotEqual,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Contains
    }
}
