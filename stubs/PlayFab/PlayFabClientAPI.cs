// Stand-in for the PlayFab client SDK's API: the calls the game makes, answered at once
// (synchronously) through their callbacks from the in-memory title in StandInServer.

using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        public delegate void LoginWithAndroidDeviceIDCallback(LoginResult result);
        public delegate void LoginWithIOSDeviceIDCallback(LoginResult result);
        public delegate void GetUserCombinedInfoCallback(GetUserCombinedInfoResult result);
        public delegate void GetCatalogItemsCallback(GetCatalogItemsResult result);
        public delegate void GetTitleDataCallback(GetTitleDataResult result);
        public delegate void PurchaseItemCallback(PurchaseItemResult result);
        public delegate void AddUserVirtualCurrencyCallback(ModifyUserVirtualCurrencyResult result);

        /// <summary>Signs in with the device id; with CreateAccount, makes the account if missing.</summary>
        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request,
            LoginWithAndroidDeviceIDCallback resultCallback, ErrorCallback errorCallback)
        {
            if (IsOffline(errorCallback))
                return;

            if (string.IsNullOrEmpty(request.AndroidDeviceId))
            {
                Fail(errorCallback, PlayFabErrorCode.AccountNotFound, 400, "No device id given");
                return;
            }

            StandInServer.Account account = StandInServer.FindAccount(request.AndroidDeviceId);
            if (account == null)
            {
                if (!request.CreateAccount)
                {
                    Fail(errorCallback, PlayFabErrorCode.AccountNotFound, 400, "User not found");
                    return;
                }
                account = StandInServer.CreateAccount(request.AndroidDeviceId);
            }

            StandInServer.SignIn(account);
            if (resultCallback != null)
                resultCallback(new LoginResult { PlayFabId = account.PlayFabId });
        }

        public static void GetUserCombinedInfo(GetUserCombinedInfoRequest request,
            GetUserCombinedInfoCallback resultCallback, ErrorCallback errorCallback)
        {
            StandInServer.Account account = SignedInAccount(errorCallback);
            if (account == null)
                return;

            var result = new GetUserCombinedInfoResult
            {
                VirtualCurrency = new Dictionary<string, int> { { StandInServer.Currency, account.Balance } },
                Inventory = new List<ItemInstance>()
            };
            foreach (StandInServer.AccountItem item in account.Inventory)
                result.Inventory.Add(ToInstance(item));

            if (resultCallback != null)
                resultCallback(result);
        }

        /// <summary>The items of one catalogue; an unknown catalogue gives an empty list.</summary>
        public static void GetCatalogItems(GetCatalogItemsRequest request,
            GetCatalogItemsCallback resultCallback, ErrorCallback errorCallback)
        {
            if (SignedInAccount(errorCallback) == null)
                return;

            var result = new GetCatalogItemsResult { Catalog = new List<CatalogItem>() };
            foreach (StandInServer.CatalogEntry entry in StandInServer.Catalog)
            {
                if (entry.CatalogVersion != request.CatalogVersion)
                    continue;

                result.Catalog.Add(new CatalogItem
                {
                    ItemId = entry.ItemId,
                    CatalogVersion = entry.CatalogVersion,
                    DisplayName = entry.DisplayName,
                    Description = entry.Description,
                    VirtualCurrencyPrices = new Dictionary<string, uint> { { StandInServer.Currency, entry.Price } },
                    // An item without custom data reports the JSON text "null", which the game checks for.
                    CustomData = entry.CustomData ?? "null"
                });
            }

            if (resultCallback != null)
                resultCallback(result);
        }

        public static void GetTitleData(GetTitleDataRequest request,
            GetTitleDataCallback resultCallback, ErrorCallback errorCallback)
        {
            if (SignedInAccount(errorCallback) == null)
                return;

            var result = new GetTitleDataResult { Data = new Dictionary<string, string>(StandInServer.TitleData) };
            if (resultCallback != null)
                resultCallback(result);
        }

        /// <summary>
        /// Buys a catalogue item with virtual currency: the request's price and currency must be the
        /// item's, and the balance must cover it. Takes the price and adds the item.
        /// </summary>
        public static void PurchaseItem(PurchaseItemRequest request,
            PurchaseItemCallback resultCallback, ErrorCallback errorCallback)
        {
            StandInServer.Account account = SignedInAccount(errorCallback);
            if (account == null)
                return;

            StandInServer.CatalogEntry entry = StandInServer.Catalog.Find(
                e => e.CatalogVersion == request.CatalogVersion && e.ItemId == request.ItemId);
            if (entry == null)
            {
                Fail(errorCallback, PlayFabErrorCode.ItemNotFound, 400,
                    "Item " + request.ItemId + " not found in catalog " + request.CatalogVersion);
                return;
            }
            if (request.VirtualCurrency != StandInServer.Currency)
            {
                Fail(errorCallback, PlayFabErrorCode.WrongVirtualCurrency, 400,
                    "Item " + request.ItemId + " is not sold for " + request.VirtualCurrency);
                return;
            }
            if (request.Price < 0 || (uint)request.Price != entry.Price)
            {
                Fail(errorCallback, PlayFabErrorCode.WrongPrice, 400,
                    "Item " + request.ItemId + " costs " + entry.Price + ", not " + request.Price);
                return;
            }
            if (account.Balance < entry.Price)
            {
                Fail(errorCallback, PlayFabErrorCode.InsufficientFunds, 400,
                    "Insufficient funds: balance " + account.Balance + ", price " + entry.Price);
                return;
            }

            account.Balance -= (int)entry.Price;
            var bought = new StandInServer.AccountItem
            {
                ItemId = entry.ItemId,
                CatalogVersion = entry.CatalogVersion,
                UnitPrice = entry.Price
            };
            account.Inventory.Add(bought);
            StandInServer.Save();

            if (resultCallback != null)
                resultCallback(new PurchaseItemResult { Items = new List<ItemInstance> { ToInstance(bought) } });
        }

        /// <summary>Changes the balance by the amount and answers the new balance.</summary>
        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request,
            AddUserVirtualCurrencyCallback resultCallback, ErrorCallback errorCallback)
        {
            StandInServer.Account account = SignedInAccount(errorCallback);
            if (account == null)
                return;

            if (request.VirtualCurrency != StandInServer.Currency)
            {
                Fail(errorCallback, PlayFabErrorCode.WrongVirtualCurrency, 400,
                    "Unknown virtual currency " + request.VirtualCurrency);
                return;
            }

            account.Balance += request.Amount;
            StandInServer.Save();

            if (resultCallback != null)
                resultCallback(new ModifyUserVirtualCurrencyResult
                {
                    VirtualCurrency = StandInServer.Currency,
                    Balance = account.Balance
                });
        }

        private static ItemInstance ToInstance(StandInServer.AccountItem item)
        {
            return new ItemInstance
            {
                ItemId = item.ItemId,
                CatalogVersion = item.CatalogVersion,
                UnitPrice = item.UnitPrice
            };
        }

        private static bool IsOffline(ErrorCallback errorCallback)
        {
            if (StandInServer.Online)
                return false;
            Fail(errorCallback, PlayFabErrorCode.ConnectionError, 0, "Could not connect to the PlayFab server");
            return true;
        }

        /// <summary>The signed-in account, or null after failing through the error callback.</summary>
        private static StandInServer.Account SignedInAccount(ErrorCallback errorCallback)
        {
            if (IsOffline(errorCallback))
                return null;

            StandInServer.Account account = StandInServer.SignedIn;
            if (account == null)
                Fail(errorCallback, PlayFabErrorCode.NotAuthenticated, 401, "Must be logged in to call this method");
            return account;
        }

        private static void Fail(ErrorCallback errorCallback, PlayFabErrorCode code, int httpCode, string message)
        {
            if (errorCallback != null)
                errorCallback(new PlayFabError { Error = code, HttpCode = httpCode, ErrorMessage = message });
        }
    }
}
