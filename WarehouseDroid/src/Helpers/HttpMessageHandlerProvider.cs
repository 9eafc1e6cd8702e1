using System.Net.Http;
using Warehouse.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(Warehouse.Droid.Helpers.HttpMessageHandlerProvider))]

namespace Warehouse.Droid.Helpers
{
    /// <summary>
    /// A new handler for each HttpClient the services build; the credentials travel in the Authorization header.
    /// </summary>
    public class HttpMessageHandlerProvider : IHttpMessageHandlerProvider
    {
        public HttpMessageHandler Get()
        {
            return new Xamarin.Android.Net.AndroidClientHandler();
        }
    }
}
