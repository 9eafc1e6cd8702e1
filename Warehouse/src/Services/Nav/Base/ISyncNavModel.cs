/*
 * Lets a server-synced model expose one string id through GetSingleNavId.
 */
namespace Warehouse.Services.Nav.Base
{
    public interface ISyncNavModel
    {
        string GetSingleNavId();
    }
}
