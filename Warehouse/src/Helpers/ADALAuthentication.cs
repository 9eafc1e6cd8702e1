/*
 * Wraps ADAL sign-in for one fixed resource behind a shared instance that is created on first use.
 * SilentLogin tries to get a token with no UI. Login runs the interactive flow, taking platform
 * parameters from an IADALAuthenticator resolved through DependencyService, and turns failures
 * into a result code. Logout clears the token cache and then the platform cookies. AuthResult,
 * ResultCode and Error keep the outcome of the latest attempt for callers to read.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Xamarin.Forms;

namespace Warehouse.Helpers
{
    public class ADALAuthentication
	{
        private static ADALAuthentication _instance;
		private readonly string _clientId = "00000000-0000-0000-0000-000000000000";
		private readonly string _returnUrl = "https://login-redirect.example/warehouse";
		private readonly string _loginContext = "https://login.microsoftonline.com/common";
		private readonly string _resource = "https://api.businesscentral.dynamics.com";
		public AuthenticationResult AuthResult { get; private set; }
		
		public AuthenticationResultCode ResultCode { get; private set; } = AuthenticationResultCode.None;
		public string Error { get; private set; } = "";

		/// <summary>
		/// The instance is created on first access and the same object is returned after that.
		/// </summary>
		public static ADALAuthentication Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new ADALAuthentication();
				}

				return _instance;
			}
		}

		public static bool LoginInProcess { get; set; }

		/// <summary>
		/// Returns true only when a token comes back without user interaction. Any exception gives
		/// false, including when no usable token is cached, and AuthResult then keeps its previous
		/// value.
		/// </summary>
		public async Task<bool> SilentLogin()
		{
			try
			{
				var authenticator = DependencyService.Get<IADALAuthenticator>();

				AuthenticationContext context = new AuthenticationContext(_loginContext);
				AuthResult = await context.AcquireTokenSilentAsync(_resource, _clientId);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public async Task<AuthenticationResultCode> Login()
		{
			// LoginInProcess is static and stays true from here until the attempt finishes,
			// whatever the outcome.
			LoginInProcess = true;
			try
			{
				var authenticator = DependencyService.Get<IADALAuthenticator>();

				var context = new AuthenticationContext(_loginContext);
				AuthResult = await context.AcquireTokenAsync(_resource, _clientId, new Uri(_returnUrl), authenticator.GetPlatformParameters());
				ResultCode = AuthenticationResultCode.Succesfull;
			}
			catch (AdalException e)
			{
				// An error code of authentication_canceled maps to Canceled and access_denied maps
				// to Denied; any other code maps to Unknown. Error is not set on this path, so it
				// can still hold text from an earlier failure.
				ResultCode = e.ErrorCode == "authentication_canceled"
					? AuthenticationResultCode.Canceled
					: e.ErrorCode == "access_denied"
						? AuthenticationResultCode.Denied
						: AuthenticationResultCode.Unknown;
			}
			catch (Exception ex)
			{
				ResultCode = AuthenticationResultCode.Unknown;
				// The message and the stack trace are joined with a single space.
				Error = ex.Message + " " + ex.StackTrace;
			}

			// Reached on every path, because both catch blocks handle the exception instead of
			// rethrowing it.
			LoginInProcess = false;
			return ResultCode;
		}

		public void Logout()
        {
			AuthenticationContext context = new AuthenticationContext(_loginContext);
			// If there is no token cache the method returns at once, so the cookies are not
			// cleared either.
			if (context.TokenCache == null)
				return;

            context.TokenCache.Clear();
            
            var authenticator = DependencyService.Get<IADALAuthenticator>();
			authenticator.ClearCookies();
        }

    }
}
