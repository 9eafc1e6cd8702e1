/*
 * Defines a source that supplies the HttpMessageHandler used to build HTTP clients.
 */
using System.Net.Http;

namespace Warehouse.Helpers
{
    public interface IHttpMessageHandlerProvider
    {
        HttpMessageHandler Get();
    }
}
