// Stand-in for Mono.Android's Xamarin.Android.Net.AndroidClientHandler: the phone's HTTP stack, which reports a server
// that refuses the connection as Java.Net.ConnectException ("Failed to connect to host:port").
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Java.Net
{
    public class ConnectException : System.Exception
    {
        public ConnectException(string message) : base(message)
        {
        }
    }
}

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            try
            {
                return await base.SendAsync(request, cancellationToken);
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.ConnectionRefused)
            {
                var uri = request.RequestUri;
                throw new Java.Net.ConnectException($"Failed to connect to {uri.Host}:{uri.Port}");
            }
        }
    }
}
