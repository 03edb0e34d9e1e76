// Stands in for the game's server: what it stores (accounts with their records, orders) and
// what an operator set (the catalog and the files it names).
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// Held in memory; with a data folder also written to state.json there after every request
    /// and read back at start. The operator's part is catalog.json and the words/ folder in the
    /// data folder, written there from the shipped default (data/ beside this file) when the
    /// folder has no catalog; without a data folder the shipped default is read.
    /// </summary>
    public class Store
    {
        public int NextUid = 100001;
        public int NextOrder = 1;
        public List<Account> Accounts = new List<Account>();
        public List<Order> Orders = new List<Order>();
        /// <summary>How often each picture book was viewed, by its id.</summary>
        public Dictionary<string, int> BookViews = new Dictionary<string, int>();

        private string _file;
        private string _folder;

        public static Store Load(string folder)
        {
            Store store = new Store();
            if (folder != null)
            {
                Directory.CreateDirectory(folder);
                if (!File.Exists(Path.Combine(folder, "catalog.json")))
                {
                    foreach (string name in Shipped.GetManifestResourceNames())
                    {
                        string shipped = Path.Combine(folder, name.Substring("data/".Length));
                        Directory.CreateDirectory(Path.GetDirectoryName(shipped));
                        using (Stream from = Shipped.GetManifestResourceStream(name), to = File.Create(shipped))
                        {
                            from.CopyTo(to);
                        }
                    }
                }
                string file = Path.Combine(folder, "state.json");
                if (File.Exists(file))
                {
                    store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true });
                }
                store._file = file;
                store._folder = folder;
            }
            return store;
        }

        private static Assembly Shipped
        {
            get { return typeof(Store).Assembly; }
        }

        /// <summary>A file of the operator's part ("catalog.json", "words/apple.wav"), or null when there is none.</summary>
        public byte[] DataFile(string name)
        {
            if (_folder != null)
            {
                string file = Path.Combine(_folder, name);
                return File.Exists(file) ? File.ReadAllBytes(file) : null;
            }
            using (Stream stream = Shipped.GetManifestResourceStream("data/" + name))
            {
                if (stream == null)
                {
                    return null;
                }
                MemoryStream bytes = new MemoryStream();
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        /// <summary>The catalog as it is now, with "{host}" put as the host the request came to.</summary>
        public Catalog ReadCatalog(string host)
        {
            string text = Encoding.UTF8.GetString(DataFile("catalog.json")).Replace("{host}", host);
            return JsonSerializer.Deserialize<Catalog>(text, new JsonSerializerOptions { IncludeFields = true });
        }

        public void Save()
        {
            if (_file != null)
            {
                File.WriteAllText(_file, JsonSerializer.Serialize(this, new JsonSerializerOptions { IncludeFields = true }));
            }
        }

        public Account NewAccount(bool guest)
        {
            Account account = new Account { Uid = (NextUid++).ToString(), Guest = guest };
            Accounts.Add(account);
            return account;
        }

        public Account ByPAuth(string pauth)
        {
            return string.IsNullOrEmpty(pauth) ? null : Accounts.Find(a => a.PAuth == pauth);
        }

        public Account GuestByDevice(string deviceId)
        {
            return Accounts.Find(a => a.Guest && a.DeviceId == deviceId);
        }

        public Account ByLogin(string mode, string name)
        {
            return Accounts.Find(a => !a.Guest && a.LoginMode == mode && a.LoginName == name);
        }
    }
}
