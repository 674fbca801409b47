// Stand-in hook, not part of the PlayFab SDK: the one in-memory title that PlayFabClientAPI
// answers from (catalogues, title data, accounts by device id) and the controls the host and
// tests use. Accounts are kept in a small JSON file in DataFolder, so a restarted host signs
// into the same account.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class StandInServer
    {
        /// <summary>The one virtual currency of the title.</summary>
        public const string Currency = "CO";

        public const string AccountsFileName = "PlayFabStandInAccounts.json";

        /// <summary>When false every call fails through its error callback with ConnectionError.</summary>
        public static bool Online = true;

        /// <summary>
        /// Folder of the accounts file. Null or empty: UnityEngine.Application.persistentDataPath.
        /// With neither set, accounts live in memory only.
        /// </summary>
        public static string DataFolder;

        private static readonly List<CatalogEntry> catalog = new List<CatalogEntry>();
        private static readonly Dictionary<string, string> titleData = new Dictionary<string, string>();

        private static Dictionary<string, Account> accounts;
        private static string accountsLoadedFrom;
        private static string signedInDeviceId;

        /// <summary>Adds an item to a catalogue, or replaces the item with that id in it.</summary>
        public static void AddCatalogItem(string catalogVersion, string itemId, uint price,
            string customData = null, string displayName = null, string description = null)
        {
            catalog.RemoveAll(e => e.CatalogVersion == catalogVersion && e.ItemId == itemId);
            catalog.Add(new CatalogEntry
            {
                CatalogVersion = catalogVersion,
                ItemId = itemId,
                Price = price,
                CustomData = customData,
                DisplayName = displayName,
                Description = description
            });
        }

        public static void SetTitleData(string key, string value)
        {
            titleData[key] = value;
        }

        /// <summary>
        /// Clears the in-memory title: catalogues, title data, loaded accounts and the signed-in
        /// player, and puts the server online. The accounts file and DataFolder are left as they are.
        /// </summary>
        public static void Reset()
        {
            catalog.Clear();
            titleData.Clear();
            accounts = null;
            accountsLoadedFrom = null;
            signedInDeviceId = null;
            Online = true;
        }

        internal static List<CatalogEntry> Catalog
        {
            get { return catalog; }
        }

        internal static Dictionary<string, string> TitleData
        {
            get { return titleData; }
        }

        internal static Account FindAccount(string deviceId)
        {
            Account account;
            Accounts.TryGetValue(deviceId, out account);
            return account;
        }

        internal static Account CreateAccount(string deviceId)
        {
            var account = new Account
            {
                DeviceId = deviceId,
                PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(),
                Balance = 0,
                Inventory = new List<AccountItem>()
            };
            Accounts[deviceId] = account;
            Save();
            return account;
        }

        internal static void SignIn(Account account)
        {
            signedInDeviceId = account.DeviceId;
        }

        /// <summary>The signed-in player's account, or null.</summary>
        internal static Account SignedIn
        {
            get
            {
                if (signedInDeviceId == null)
                    return null;
                return FindAccount(signedInDeviceId);
            }
        }

        internal static void Save()
        {
            string path = AccountsPath();
            if (path == null)
                return;

            var file = new AccountsFile { Accounts = new List<Account>(Accounts.Values) };
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static string AccountsPath()
        {
            string folder = string.IsNullOrEmpty(DataFolder) ? UnityEngine.Application.persistentDataPath : DataFolder;
            if (string.IsNullOrEmpty(folder))
                return null;
            return Path.GetFullPath(Path.Combine(folder, AccountsFileName));
        }

        /// <summary>Loaded on first use, and again when the data folder has changed.</summary>
        private static Dictionary<string, Account> Accounts
        {
            get
            {
                string path = AccountsPath();
                if (accounts == null || path != accountsLoadedFrom)
                {
                    accounts = Load(path);
                    accountsLoadedFrom = path;
                    signedInDeviceId = null;
                }
                return accounts;
            }
        }

        private static Dictionary<string, Account> Load(string path)
        {
            var result = new Dictionary<string, Account>();
            if (path == null || !File.Exists(path))
                return result;

            try
            {
                var file = JsonSerializer.Deserialize<AccountsFile>(File.ReadAllText(path));
                if (file != null && file.Accounts != null)
                {
                    foreach (Account account in file.Accounts)
                    {
                        if (account.Inventory == null)
                            account.Inventory = new List<AccountItem>();
                        result[account.DeviceId] = account;
                    }
                }
            }
            catch (JsonException e)
            {
                UnityEngine.Debug.LogError("PlayFab stand-in: could not read " + path + ": " + e.Message);
            }
            return result;
        }

        internal class CatalogEntry
        {
            public string CatalogVersion;
            public string ItemId;
            public uint Price;
            public string CustomData;
            public string DisplayName;
            public string Description;
        }

        internal class AccountsFile
        {
            public List<Account> Accounts { get; set; }
        }

        internal class Account
        {
            public string DeviceId { get; set; }
            public string PlayFabId { get; set; }
            public int Balance { get; set; }
            public List<AccountItem> Inventory { get; set; }
        }

        internal class AccountItem
        {
            public string ItemId { get; set; }
            public string CatalogVersion { get; set; }
            public uint UnitPrice { get; set; }
        }
    }
}
