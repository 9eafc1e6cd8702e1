using System;
using System.Security.Cryptography;
using System.Text;

namespace Warehouse.Models
{
    /// <summary>
    /// How the app reaches the business system: server type and address, ports, company and
    /// credentials. AppSettings loads and saves it field by field.
    /// </summary>
    public class ConnectionSettings
    {
        public RemoteServerTypeId RemoteServerType { get; set; }
        public NavVersionId NavVersion { get; set; }
        public string ServerAddress { get; set; }
        public string ServerInstance { get; set; }
        public int ServerODataPort { get; set; }
        public int ServerSoapPort { get; set; }
        public bool ServerSsl { get; set; }
        public bool UseTraefik { get; set; }
        public bool ODataV4 { get; set; }
        /// <summary>
        /// Request timeout in milliseconds.
        /// </summary>
        public int Timeout { get; set; }
        /// <summary>
        /// May be DOMAIN\user on premises, and is the Microsoft 365 account online.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }
        public string O365Domain { get; set; }
        public string CompanyName { get; set; }

        /// <summary>
        /// The user id on the server: the user name upper-cased, a DOMAIN\user name as a whole.
        /// </summary>
        public string UserId => (Username ?? "").ToUpperInvariant();

        /// <summary>
        /// Changes when the settings point at another server, company or user, so that data of
        /// the old connection can be dropped. Credentials other than the user are not part of it.
        /// </summary>
        public string Checksum
        {
            get
            {
                var connection = string.Join("\n", RemoteServerType, ServerAddress, ServerInstance, ServerODataPort, ServerSoapPort,
                    ServerSsl, O365Domain, CompanyName, UserId);
                using (var sha = SHA256.Create())
                {
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(connection))).Replace("-", "");
                }
            }
        }

        /// <summary>
        /// The demo server runs on this machine with the default instance and ports, without SSL,
        /// and has the user demo/demo. The company is chosen at login.
        /// </summary>
        public void SetDemoValues()
        {
            NavVersion = NavVersionId.BC;
            ServerAddress = "localhost";
            ServerInstance = "BC";
            ServerODataPort = 7048;
            ServerSoapPort = 7047;
            ServerSsl = false;
            UseTraefik = false;
            Username = "demo";
            Password = "demo";
        }
    }
}
