// Stand-in for the PlayFab client SDK's request and result models: the fields the game sets and
// reads on the calls it makes.

using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public string OS;
        public string AndroidDevice;
        public bool CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
    }

    public class GetUserCombinedInfoRequest
    {
    }

    public class GetUserCombinedInfoResult
    {
        public Dictionary<string, int> VirtualCurrency;
        public List<ItemInstance> Inventory;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string CatalogVersion;
        public uint UnitPrice;
    }

    public class GetTitleDataRequest
    {
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string CatalogVersion;
        public int Price;
        public string VirtualCurrency;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class AddUserVirtualCurrencyRequest
    {
        public int Amount;
        public string VirtualCurrency;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string VirtualCurrency;
        public int Balance;
    }
}
