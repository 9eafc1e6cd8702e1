/*
 * Drives the Microsoft 365 sign-in step of the connection wizard and fetches the Business Central
 * online environments available to the signed-in user. An existing ADAL session is reused when
 * both a token and a user id are present; otherwise the login command runs the sign-in and maps
 * its result code to an error message. Confirming stores the user email as the connection
 * username, calls the cloud environments endpoint with a bearer token, and moves to instance
 * selection only when at least one environment comes back. ErrorMessage is the shared failure
 * channel: the request method sets it and the check method reads it.
 */
using Acr.UserDialogs;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Warehouse.Helpers;
using Warehouse.Resources;
using Warehouse.Services;

namespace Warehouse.ViewModels.Settings.ConnectionWizard
{
	public class M365LoginViewModel : WarehouseBaseViewModel
	{
		private bool _loggedIn365;
		public bool LoggedIn365
		{
			get => _loggedIn365;
			set
			{
				if (_loggedIn365 == value) return;
				_loggedIn365 = value;
				// The command is rebuilt on each read, so raising its change makes bindings
				// re-evaluate a CanExecute that reads LoggedIn365.
				RaisePropertyChanged(nameof(ConfirmM365CredentialsCommand));
				RaisePropertyChanged();
			}
		}

		private bool _conectingToM365;
		public bool ConectingToM365
		{
			get => _conectingToM365;
			set
			{
				if (_conectingToM365 == value) return;
				_conectingToM365 = value;
				RaisePropertyChanged();
			}
		}

		private string _errorMessage;
		public string ErrorMessage
		{
			get => _errorMessage;
			set
			{
				if (string.Equals(_errorMessage, value, StringComparison.Ordinal)) return;
				_errorMessage = value;
				RaisePropertyChanged();
			}
		}

		private string _userEmail;
		public string UserEmail
		{
			get => _userEmail;
			set
			{
				if (string.Equals(_userEmail, value, StringComparison.Ordinal)) return;
				_userEmail = value;
				RaisePropertyChanged();
			}
		}

		public ICommand M365LoginCommand => new AsyncCommand(M365Login);
		public ICommand ConfirmM365CredentialsCommand => new AsyncCommand(ConfirmM365Credentials, t => LoggedIn365);
		public ICommand CloseM365SessionCommand => new Command(CloseM365Session);
		public ICommand BackButtonCommand => new AsyncCommand(GoBack);

		public M365LoginViewModel() 
		{
			var accessToken = ADALAuthentication.Instance.AuthResult?.AccessToken;
			var userEmail = ADALAuthentication.Instance.AuthResult?.UserInfo?.DisplayableId;
			
			// Both the token and the display id must be non-blank for the session to count as
			// signed in.
			if (!string.IsNullOrWhiteSpace(accessToken) && !string.IsNullOrWhiteSpace(userEmail))
			{
				LoggedIn365 = true;
				UserEmail = userEmail;
			}
		}

		private async Task<bool> M365Login()
		{
			// The signed-in flag is cleared first, so the confirm command stays disabled while
			// login runs and after any failure.
			LoggedIn365 = false;
			ConectingToM365 = true;
			var authResultCode = await ADALAuthentication.Instance.Login();

			// Only success sets LoggedIn365; each other listed code leaves it false and sets a
			// message, and the Unknown and None messages include the code name.
			switch (authResultCode)
			{
				case AuthenticationResultCode.Succesfull:
					UserEmail = ADALAuthentication.Instance.AuthResult?.UserInfo?.DisplayableId;
					ErrorMessage = null;
					LoggedIn365 = true;
					break;
				case AuthenticationResultCode.Canceled:
					ErrorMessage = WarehouseStrings.O365CancelledError;
					break;
				case AuthenticationResultCode.Denied:
					ErrorMessage = WarehouseStrings.O365DeniedError;
					break;
				case AuthenticationResultCode.Unknown:
					ErrorMessage = string.Format(WarehouseStrings.O365Error, authResultCode);
					break;
				case AuthenticationResultCode.None:
					ErrorMessage = string.Format(WarehouseStrings.O365Error, authResultCode);
					break;
			}
			ConectingToM365 = false;
			return LoggedIn365;
		}

		private void CloseM365Session()
		{
			// Clears the flag so the confirm command is disabled; UserEmail keeps its old value.
			ADALAuthentication.Instance.Logout();
			LoggedIn365 = false;
		}

		private async Task ConfirmM365Credentials()
		{
			UserDialogs.Instance.ShowLoading(WarehouseStrings.DownloadingListOfInstances);
			// The email is stored before the request, so it stays in the settings even when no
			// environments are found.
			AppSettings.ConnectionSettings.Username = UserEmail;
			ErrorMessage = null;
			try
			{
				// Navigation is blocked only while the request runs; if it throws, it is
				// re-enabled in the catch below.
				PageNavigationEnabled = false;
				var instancesResponse = await GetAvailableBcOnlineInstances();
				PageNavigationEnabled = true;
				// A failed request leaves ErrorMessage set and a null response, which this check
				// rejects.
				if (CheckAvailableEnvironments(instancesResponse))
				{
					await this.GoToPage<ServerInstanceViewModel>(instancesResponse.Value);
				}
			}
			catch (Exception exception)
			{
				PageNavigationEnabled = true;
				ErrorMessage = exception.Message;
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
		}

		private async Task<BusinessCentralEnvironmentsResponse> GetAvailableBcOnlineInstances()
		{
			// The path is appended directly, so CloudServerAddress must end with a slash.
			var url = $@"{AppSettings.CloudServerAddress}environments/v1.0/";

			var http = new HttpClient();
			// The settings timeout is in milliseconds, so 30000 gives 30 seconds.
			http.Timeout = TimeSpan.FromMilliseconds(AppSettings.ConnectionSettings.Timeout);
			http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", ADALAuthentication.Instance.AuthResult?.AccessToken);

			try
			{
				using (var webResponse = await http.GetAsync(url))
				{
					// A non-success status becomes a friendly message from the helper plus a null
					// result, which CheckAvailableEnvironments then rejects because ErrorMessage
					// is set.
					if (!webResponse.IsSuccessStatusCode)
					{
						ErrorMessage = await ConnectionExceptionHelper.GetFriendlyErrorFromHttpResponse(webResponse, ConnectionExceptionHelper.RequestType.OData);
						return null;
					}
					// The body is streamed straight into the Newtonsoft serializer rather than
					// read into a string first.
					using (var stream = new System.IO.StreamReader(await webResponse.Content.ReadAsStreamAsync()))
					using (var reader = new JsonTextReader(stream))
					{
						return new JsonSerializer().Deserialize<BusinessCentralEnvironmentsResponse>(reader);
					}
				}
			}
			catch (Exception exception) when (exception is System.Net.WebException || exception is HttpRequestException)
			{
				ErrorMessage = exception.Message;
				return null;
			}
		}

		private bool CheckAvailableEnvironments(BusinessCentralEnvironmentsResponse response)
		{
			// An earlier error takes precedence, so a failed request shows its own message rather
			// than the no-instances text.
			if (ErrorMessage != null)
				return false;

			// A null response, a null Value list or an empty one all count as no instances found.
			if (response == null || response.Value == null || response.Value.Count == 0)
			{
				ErrorMessage = WarehouseStrings.NoInstancesFound;
				return false;
			}
			return true;
		}

		public async Task GoBack()
		{
			await CoreMethods.PopPageModel(modal: false, animate: true);
		}
	}
}
