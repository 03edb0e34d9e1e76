// Stands in for the game's server: what it stores (accounts with their records, orders).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// Held in memory; with a data folder also written to state.json there after every request
    /// and read back at start.
    /// </summary>
    public class Store
    {
        public int NextUid = 100001;
        public int NextOrder = 1;
        public List<Account> Accounts = new List<Account>();
        public List<Order> Orders = new List<Order>();
        /// <summary>The app version offered as an update; null offers none.</summary>
        public string AppVersion;

        private string _file;

        public static Store Load(string folder)
        {
            Store store = new Store();
            if (folder != null)
            {
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "state.json");
                if (File.Exists(file))
                {
                    store = JsonSerializer.Deserialize<Store>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true });
                }
                store._file = file;
            }
            return store;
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
