// Stand-in for Mono.Android's Xamarin.Android.Net.AndroidClientHandler: the phone's HTTP stack, which reports a server
// that refuses the connection as Java.Net.ConnectException ("Failed to connect to host:port"), a host that no name server
// knows as Java.Net.UnknownHostException and a TLS handshake that fails (e.g. against a plain-HTTP port) as
// Javax.Net.Ssl.SSLHandshakeException inside a secure-channel WebException, each with the phone's message.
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

    public class UnknownHostException : System.Exception
    {
        public UnknownHostException(string message) : base(message)
        {
        }
    }
}

namespace Javax.Net.Ssl
{
    public class SSLHandshakeException : System.Exception
    {
        public SSLHandshakeException(string message) : base(message)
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
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
            {
                throw new Java.Net.UnknownHostException($"Unable to resolve host \"{request.RequestUri.Host}\": No address associated with hostname");
            }
            catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.SecureConnectionError)
            {
                // Wrapped, as the request error of a failed secure channel: the app reads its WebException's status.
                var ssl = new Javax.Net.Ssl.SSLHandshakeException("SSL handshake aborted: Failure in SSL library, usually a protocol error");
                throw new HttpRequestException(ssl.Message, new System.Net.WebException(ssl.Message, ssl, System.Net.WebExceptionStatus.SecureChannelFailure, null));
            }
        }
    }
}
