// Stand-in for ADAL's TokenCache: who signed in for which authority, resource and client, kept in the device's data folder so it survives a restart.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.IdentityModel.Clients.ActiveDirectory
{
    /// <summary>
    /// Keeps only the user signed in for each authority, resource and client, not tokens as ADAL's
    /// cache does; it loads the tab-separated file on first use and rewrites it whole on each
    /// change.
    /// </summary>
    public class TokenCache
    {
        internal static readonly TokenCache DefaultShared = new TokenCache();

        private readonly object _lock = new object();
        private List<string[]> _items;

        /// <summary>One line per sign-in: authority, resource, client id and user, tab-separated.</summary>
        private static string FilePath => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "adal-token-cache.txt");

        public virtual void Clear()
        {
            lock (_lock)
            {
                _items = new List<string[]>();
                Save();
            }
        }

        internal string FindUser(string authority, string resource, string clientId)
        {
            lock (_lock)
                return Items.FirstOrDefault(i => i[0] == authority && i[1] == resource && i[2] == clientId)?[3];
        }

        internal void Add(string authority, string resource, string clientId, string user)
        {
            lock (_lock)
            {
                Items.RemoveAll(i => i[0] == authority && i[1] == resource && i[2] == clientId);
                Items.Add(new[] { authority, resource, clientId, user });
                Save();
            }
        }

        private List<string[]> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = File.Exists(FilePath)
                        ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(i => i.Length == 4).ToList()
                        : new List<string[]>();
                }
                return _items;
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, _items.Select(i => string.Join("\t", i)));
        }
    }
}
