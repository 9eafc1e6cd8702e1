/*
 * Builds and caches HttpClient instances for an OData JSON endpoint and for SOAP calls, configured
 * from the app's connection settings with Basic, domain or Bearer credentials. Each client getter
 * first compares the current settings and access token with a saved snapshot. If anything differs
 * it drops every cached client, so the next request is rebuilt with the new credentials.
 * PostSoapAsync and GetOdataAsync send the requests, and on a 401 from an Online server they renew
 * the Azure AD token and resend. OData GETs also retry failures that are not timeouts, within a
 * fixed number of attempts.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Warehouse.Helpers;
using Warehouse.Models;
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace Warehouse.Services {
	public class HttpClientHelper {
		private static readonly MediaTypeWithQualityHeaderValue jsonMediaType = new MediaTypeWithQualityHeaderValue ("application/json");
		private static readonly MediaTypeWithQualityHeaderValue xmlMediaType = new MediaTypeWithQualityHeaderValue ("text/xml");
		/// <summary>
		/// One client per SOAPAction value, because the action is stored as a default header on the
		/// client itself.
		/// </summary>
		private static readonly ConcurrentDictionary<string, HttpClient> soapClients = new ConcurrentDictionary<string, HttpClient> ();
		/// <summary>
		/// A null value means the next GetOdataHttpClient call builds a fresh client.
		/// </summary>
		private static HttpClient odataClient;
		private static string lastAccessToken = null;

		/// <summary>
		/// Snapshot that CheckIfConnectionSettingsHaveChanged compares against the live settings.
		/// lastAccessToken is the matching snapshot of the bearer token.
		/// </summary>
		private static ConnectionSettings lastConnectionSettings;

		private static ConnectionSettings ConnectionSettings => AppSettings.ConnectionSettings;

		/// <summary>
		/// Counts total attempts, not extra retries. DoGetOdataAsync decrements the count before
		/// each send, so a value of 3 allows three GETs.
		/// </summary>
		public static readonly int MaxNumberOfRetriesOdata = 3;

		public static HttpClient GetOdataHttpClient ()
		{
			CheckIfConnectionSettingsHaveChanged ();

			if (odataClient == null) {
				odataClient = CreateHttpClient ();
				odataClient.DefaultRequestHeaders.Accept.Add (jsonMediaType);
			}

			return odataClient;
		}

		public static HttpClient GetSoapHttpClient (string action)
		{
			CheckIfConnectionSettingsHaveChanged ();

			if (!soapClients.TryGetValue (action, out var client)) {
				client = CreateHttpClient ();
				client.DefaultRequestHeaders.Add ("SOAPAction", action);
				client.DefaultRequestHeaders.Accept.Add (xmlMediaType);

				soapClients.TryAdd (action, client);
			}

			return client;
		}

		private static AuthenticationHeaderValue GetAuthenticationHeader ()
		{
			// Any server type other than Online sends Basic credentials: "username:password"
			// encoded as ISO-8859-1, then Base64. Online sends the current AAD access token as
			// Bearer, and that token is null when no AuthResult exists.
			if (ConnectionSettings.RemoteServerType != RemoteServerTypeId.Online) {
				return new AuthenticationHeaderValue ("Basic", Convert.ToBase64String (Encoding.GetEncoding ("ISO-8859-1").GetBytes (ConnectionSettings.Username + ":" + ConnectionSettings.Password)));
			}

			return new AuthenticationHeaderValue ("Bearer", ADALAuthentication.Instance.AuthResult?.AccessToken);
		}

		private static HttpClient CreateHttpClient ()
		{
			HttpMessageHandler handler;
			if (ConnectionSettings.RemoteServerType == RemoteServerTypeId.OnPremise && ConnectionSettings.Username.Contains ("\\")) {
				var separatorIndex = ConnectionSettings.Username.IndexOf ("\\");
				var domain = ConnectionSettings.Username.Substring (0, separatorIndex);
				var username = ConnectionSettings.Username.Substring (separatorIndex + 1);
				handler = new HttpClientHandler () { Credentials = new NetworkCredential (username, ConnectionSettings.Password, domain) };
			} else {
				handler = DependencyService.Get<IHttpMessageHandlerProvider> ().Get ();
			}

			// The Timeout setting is interpreted as milliseconds.
			var client = new HttpClient (handler) {
				Timeout = TimeSpan.FromMilliseconds (ConnectionSettings.Timeout)
			};
			// The Authorization header is fixed when the client is built, which is why a changed
			// token forces the cache to be cleared.
			client.DefaultRequestHeaders.Authorization = GetAuthenticationHeader ();
			client.DefaultRequestHeaders.Add ("Accept-Language", "en-US");

			return client;
		}

		/// <summary>
		/// If client settings have changed reset client with new settings.
		/// </summary>
		private static void CheckIfConnectionSettingsHaveChanged ()
		{
			// initial assignemnt
			if (lastConnectionSettings == null) {
				SaveLastConnectionSettings ();
				return;
			}

			// A change in timeout, username, password, server type or token clears both the OData
			// client and the SOAP clients, then takes a new snapshot.
			if (
				lastConnectionSettings.Timeout != ConnectionSettings.Timeout ||
				lastConnectionSettings.Username != ConnectionSettings.Username ||
				lastConnectionSettings.Password != ConnectionSettings.Password ||
				lastConnectionSettings.RemoteServerType != ConnectionSettings.RemoteServerType ||
				lastAccessToken != ADALAuthentication.Instance.AuthResult?.AccessToken
				) {
				ClearCachedHttpClients ();
				SaveLastConnectionSettings ();
			}
		}

		private static void SaveLastConnectionSettings ()
		{
			// The snapshot is a separate object with its values copied in, so it does not follow
			// later changes to AppSettings.
			if (lastConnectionSettings == null)
				lastConnectionSettings = new ConnectionSettings ();

			lastConnectionSettings.Timeout = ConnectionSettings.Timeout;
			lastConnectionSettings.Username = ConnectionSettings.Username;
			lastConnectionSettings.Password = ConnectionSettings.Password;
			lastConnectionSettings.RemoteServerType = ConnectionSettings.RemoteServerType;
			lastAccessToken = ADALAuthentication.Instance.AuthResult?.AccessToken;
		}

		private static void ClearCachedHttpClients ()
		{
			odataClient = null;
			soapClients.Clear ();
		}

		public static async Task<HttpResponseMessage> PostSoapAsync (string action, string requestUri, HttpContent httpContent)
		{
			var httpClient = GetSoapHttpClient (action);

			// The body is kept so that a retry can send it in a fresh content object.
			var body = await httpContent.ReadAsByteArrayAsync ();
			// The content type is saved because a new ByteArrayContent carries none.
			var contentType = httpContent.Headers.ContentType;

			var response = await httpClient.PostAsync (requestUri, httpContent);

			// There is only one renewal and one resend, so a second 401 is returned to the caller
			// as is.
			if (response.StatusCode == HttpStatusCode.Unauthorized && ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online) {
				if (await TryRenewAADTokenAsync ()) {
					var retryContent = new ByteArrayContent (body);
					retryContent.Headers.ContentType = contentType;
					// GetSoapHttpClient is called again because renewal changed the token. Its
					// settings check then discards the stale client and builds one with the new
					// Bearer header.
					response = await GetSoapHttpClient (action).PostAsync (requestUri, retryContent);
				}
			}

			return response;
		}

		public static async Task<HttpResponseMessage> GetOdataAsync (string requestUri)
		{
			return await DoGetOdataAsync (requestUri, MaxNumberOfRetriesOdata);
		}

		private static async Task<HttpResponseMessage> DoGetOdataAsync (string requestUri, int retriesAvailable)
		{
			// Null is reached only through the 401 path, when each renewal succeeds but the server
			// keeps refusing until the attempts run out.
			if (retriesAvailable == 0)
				return null;

			retriesAvailable--;
			var httpClient = GetOdataHttpClient ();

			try {
				var response = await httpClient.GetAsync (requestUri);

				if (response.StatusCode == HttpStatusCode.Unauthorized && ConnectionSettings.RemoteServerType == RemoteServerTypeId.Online) {
					if (await TryRenewAADTokenAsync ()) {
						// This resend uses up an attempt, and GetOdataHttpClient rebuilds the
						// client with the renewed token.
						return await DoGetOdataAsync (requestUri, retriesAvailable);
					}
				}

				return response;
			} catch (Exception ex) {
				// HttpClient timeouts surface as TaskCanceledException. These are rethrown at
				// once, while other errors are retried while attempts remain.
				bool timeOutException = ex is TaskCanceledException;
				// Retry
				if (retriesAvailable > 0 && !timeOutException) {
					return await DoGetOdataAsync (requestUri, retriesAvailable);
				}

				throw ex;
			}
		}

		/// <summary>
		/// Renew token by silently logging-in first then do interactive login if it fails
		/// </summary>
		/// <returns></returns>
		private static async Task<bool> TryRenewAADTokenAsync ()
		{
			var adalClient = ADALAuthentication.Instance;
			// Tries a silent login first and falls back to an interactive login only if that
			// fails. A result of true means a fresh token should be available.
			var result = await adalClient.SilentLogin ();
			if (!result) {
				// try interactive login
				var loginResult = await ADALAuthentication.Instance.Login ();
				result = loginResult == AuthenticationResultCode.Succesfull;
			}

			return result;
		}
	}
}
