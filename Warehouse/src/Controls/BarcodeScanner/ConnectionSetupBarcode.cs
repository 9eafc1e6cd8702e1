using System;
using System.IO.Compression;
using Warehouse.Models;

namespace Warehouse.Controls.BarcodeScanner
{
	public class ConnectionSetupBarcode
	{
		public string Server { get; set; }
		public string Instance { get; set; }
		public int Soap { get; set; } = 7047;
		public int OData { get; set; } = 7048;
		public bool Ssl { get; set; }
		public bool Traefik { get; set; }
		public string Company { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public string NavVersion { get; set; }

		/// <summary>
		/// Overwrites the connection fields of the given settings from this barcode; NavVersion is
		/// kept only when the text parses.
		/// </summary>
		public void Apply(ConnectionSettings settings)
		{
			settings.ServerAddress = Server.ToLower(); // for external database access we need to have lowercase to avoid problems by azure sql.
			settings.ServerInstance = Instance;
			settings.ServerSoapPort = Soap;
			settings.ServerODataPort = OData;
			settings.ServerSsl = Ssl;
			settings.UseTraefik = Traefik;
			settings.CompanyName = Company;
			settings.Username = Username;
			settings.Password = Password;
			// Maps an upper-case "NAV" prefix to the enum's "Nav" spelling, e.g. "NAV2018" becomes
			// "Nav2018"; on a failed parse the previous setting stays.
			if (NavVersion != null && Enum.TryParse(NavVersion.Replace("NAV", "Nav"), out NavVersionId navVersion))
				settings.NavVersion = navVersion;

			// Must run after the plain assignments so that these fixed values win over the Soap,
			// OData and Ssl values from the barcode.
			if (Traefik)
			{
				settings.ServerSoapPort = 443;
				settings.ServerODataPort = 443;
				settings.ServerSsl = true;
			}

			// Remove preceding backslash
			if ((Instance != null) && Instance.StartsWith("\\") && (Instance.Length > 1))
				settings.ServerInstance = Instance.Substring(1, Instance.Length - 1).ToLower(); // for external database access we need to have lowercase to avoid problems by azure sql.
		}
	}
}
