// Stand-in for ADAL's AuthenticationContext, AuthenticationResult, UserInfo and AdalException: signs in without a network as the user WAREHOUSE_M365_USER names.
using System;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    public sealed class AuthenticationContext
    {
        private readonly string _authority;

        public AuthenticationContext(string authority)
        {
            _authority = authority;
        }

        /// <summary>Every context shares the one device-wide cache, as on the phone.</summary>
        public TokenCache TokenCache => TokenCache.DefaultShared;

        /// <summary>Only a user signed in earlier for this authority, resource and client gets a token.</summary>
        public Task<AuthenticationResult> AcquireTokenSilentAsync(string resource, string clientId)
        {
            string user = TokenCache.FindUser(_authority, resource, clientId);
            if (user == null)
                return Task.FromException<AuthenticationResult>(new AdalException("failed_to_acquire_token_silently",
                    "No token in the cache for this resource and client; an interactive sign-in is needed."));
            return Task.FromResult(new AuthenticationResult(user));
        }

        /// <summary>The sign-in service answers for the configured user (default user@warehouse.test) and caches the sign-in.</summary>
        public Task<AuthenticationResult> AcquireTokenAsync(string resource, string clientId, Uri redirectUri, IPlatformParameters parameters)
        {
            string user = Environment.GetEnvironmentVariable("WAREHOUSE_M365_USER");
            if (string.IsNullOrWhiteSpace(user))
                user = "user@warehouse.test";
            TokenCache.Add(_authority, resource, clientId, user);
            return Task.FromResult(new AuthenticationResult(user));
        }
    }

    public sealed class AuthenticationResult
    {
        internal AuthenticationResult(string user)
        {
            AccessToken = Convert.ToBase64String(Encoding.UTF8.GetBytes(user));
            UserInfo = new UserInfo(user);
        }

        /// <summary>Base64 of the user name, which the back end's stand-in accepts as a bearer token.</summary>
        public string AccessToken { get; }

        public UserInfo UserInfo { get; }
    }

    public sealed class UserInfo
    {
        internal UserInfo(string displayableId)
        {
            DisplayableId = displayableId;
        }

        public string DisplayableId { get; }
    }

    public class AdalException : Exception
    {
        public AdalException(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public string ErrorCode { get; }
    }
}
