/*
 * Keeps a player's virtual coin balance, coin-priced item purchases and real-money coin packs in
 * step with a PlayFab title and the device store through the Prime31 IAP plugin. Initialise runs a
 * chain of asynchronous steps: login, player info, catalogs, title data, pushing offline coins,
 * then store product data. Each step is gated by its own IAPStatus, so only stages that are not
 * Synced are fetched again. BuyItem and BuyCoinPack call Initialise first and then send their
 * purchase, clearing a busy flag on their outcomes. Coins that could not be credited online build
 * up in storedCoins until the next sync. Cached state is encrypted into PlayerPrefs on pause and
 * quit and read back in Awake, and in the editor most calls change local values without any
 * network traffic.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Cloud.Analytics;

using PlayFab;
using PlayFab.ClientModels;

using SimpleJSON;

using Prime31;

using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

/// <summary>
/// Handles In App Purchases on both PlayFab and the Google Play store / Apple IAPs
/// </summary>
public class IAPManager : MonoBehaviour
{

    #region Constants
    /// <summary>
    /// Virtual currency code used for every balance read, catalog price lookup, purchase and coin
    /// grant against PlayFab.
    /// </summary>
    private const string currencyCode = "CO";

    /// <summary>
    /// Top-level field separator in the saved string. Deserialize splits on it and needs at least
    /// six fields.
    /// </summary>
    private const char separator = '|';
    /// <summary>
    /// Separates entries inside one saved field. Keys and values are appended without escaping, so
    /// they must not contain any of the three separator characters.
    /// </summary>
    private const char separator2 = '#';
    /// <summary>
    /// Separates an entry's key from its value, as in "itemId¬price" or "titleKey¬data".
    /// </summary>
    private const char separator3 = '¬';

    private const string playerPrefsKey = "IAPData";

    private const string androidPublicKey = "YOUR_ANDROID_PUBLIC_KEY";

    /// <summary>
    /// Appended to a product id to form the title-data key that holds that pack's coin count, e.g.
    /// product "PACK1" reads key "PACK1_COINS".
    /// </summary>
    private const string coinPackTitlePostfix = "_COINS";

    /// <summary>
    /// Field read from a catalog item's CustomData JSON to get that item's discount percentage.
    /// </summary>
    private const string discountKey = "DISCOUNT_PERCENTAGE";
    #endregion 


    #region Public Functions
    /// <summary>
    /// Assigned in Awake, so a later Awake replaces it.
    /// </summary>
    public static IAPManager instance;

    /// <summary>
    /// Each of these five stages moves from Unsynced to Pending while its request runs, then to
    /// Synced, or back to Unsynced on failure. Initialise refuses to start while any stage is
    /// Pending.
    /// </summary>
    public IAPStatus loggedIn { get; private set; }
    public IAPStatus playerStatus { get; private set; }
    public IAPStatus shopStatus { get; private set; }
    public IAPStatus realMoneyPurchasesStatus { get; private set; }
    public IAPStatus titleDataStatus { get; private set; }

    /// <summary>
    /// Coins already added to Coins locally whose PlayFab grant failed or was never attempted.
    /// UpdateStoredCoins pushes them and resets this to zero only when the grant succeeds.
    /// </summary>
    public int storedCoins { get; private set; }

    /// <summary>
    /// Replaced by the server balance after every successful grant or player-info fetch. Between
    /// syncs it is changed locally by purchases and offline additions.
    /// </summary>
    public int Coins { get; private set; }

    public bool isInitialized { get
    {
            // True only when all five stages are Synced. Any single Pending or Unsynced stage
            // makes it false.
            if (
                (loggedIn == IAPStatus.Synced) && 
                (playerStatus == IAPStatus.Synced) && 
                (shopStatus == IAPStatus.Synced) && 
                (realMoneyPurchasesStatus == IAPStatus.Synced) && 
                (titleDataStatus == IAPStatus.Synced)
                ) 
            {
                return true;
            }

            return false;
        
        }
    }
    #endregion


    #region Private Declarations
    /// <summary>
    /// Copied into PlayFabSettings.TitleId in Awake, so it must be set in the inspector before the
    /// scene starts.
    /// </summary>
    public string TitleId;
    [SerializeField]
    private string[] catalogs;
    [SerializeField]
    private string[] iosProductIdentifiers;

    /// <summary>
    /// Same order as iosProductIdentifiers, lowercased.
    /// </summary>
    private string[] androidSkus;

    /// <summary>
    /// Human-readable trace of the latest steps. Callbacks overwrite it or append to it.
    /// </summary>
    public string callStatus = "** PlayFab Console ** \n Run on an Android or iOS device to see automatic device ID authentication.";

    [SerializeField]
    private string coinPackCatalog = "CoinPacks";
 
    #region Private Dictionaries

    /// <summary>
    /// Item id to coin price, from the catalogs. Used for displayed cost and as the price in
    /// PurchaseItemRequest.
    /// </summary>
    private Dictionary<string, uint> itemValues = new Dictionary<string, uint>();
    /// <summary>
    /// Item id to catalog version, because a purchase request must name the catalog the item came
    /// from.
    /// </summary>
    private Dictionary<string, string> itemCatalogues = new Dictionary<string, string>();
    /// <summary>
    /// Only key presence is read. The stored value is always true.
    /// </summary>
    private Dictionary<string, bool> itemsOwned = new Dictionary<string, bool>();
    /// <summary>
    /// Replaced as a whole by RetrieveTitleData. Between fetches it holds whatever Deserialize
    /// restored.
    /// </summary>
    private Dictionary<string, string> titleData = new Dictionary<string, string>();
    private Dictionary<string, int> coinPackCoinValues = new Dictionary<string, int>();
    /// <summary>
    /// Item id to discount percentage parsed from catalog CustomData. Entries are overwritten but
    /// never removed.
    /// </summary>
    private Dictionary<string, float> discountPercentages = new Dictionary<string, float>();
    /// <summary>
    /// ISO currency code to display symbol, filled in Awake and used only for iOS price formatting.
    /// </summary>
    private Dictionary<string, string> currencySymbols;
    #endregion
    #region Private Singletons


    /// <summary>
    /// Busy flag for BuyItem. It is static, so unlike the two flags below it is shared by every
    /// IAPManager instance.
    /// </summary>
    private static bool buyingItem = false;
    private bool addingCoins = false;
    private bool buyingCoinPack = false;
    #endregion

    #region Encrpytion variables/Methods/
    /// <summary>
    /// Written as the first saved field. Deserialize parses it but does not branch on it.
    /// </summary>
    private int serialisationVersionNumber = 1;
    /// <summary>
    /// Key and IV are passed to RijnaelCryptoHelper by both Serialize and Deserialize. Changing
    /// either makes data saved earlier unreadable.
    /// </summary>
    private byte[] rijnaelKey = new byte[]
    {
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
        0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
    };

    private byte[] rijnaelIV = new byte[]
    {
        0x91, 0xEE, 0xB3, 0x0E, 0x45, 0xED, 0xF0, 0x96,
        0xDD, 0x33, 0x64, 0xD1, 0x62, 0x5F, 0x46, 0xBB
    };
    #endregion

    /// <summary>
    /// Invariant culture keeps saved numbers readable across device locales.
    /// </summary>
    private CultureInfo cultureInfo = CultureInfo.InvariantCulture;

    /// <summary>
    /// Store products returned by requestProductData. Lookups compare productId case-insensitively.
    /// </summary>
    private List<IAPProduct> realMoneyProducts = new List<IAPProduct>();
    #endregion

    /// <summary>
    /// Set up the IAP Manager and load any locally stored IAP data
    /// </summary>
    void Awake()
    {
        // Every stage starts Unsynced, so the first Initialise runs the whole chain.
        loggedIn = IAPStatus.Unsynced;
        playerStatus = IAPStatus.Unsynced;
        shopStatus = IAPStatus.Unsynced;
        realMoneyPurchasesStatus = IAPStatus.Unsynced;
        titleDataStatus = IAPStatus.Unsynced;

        storedCoins = 0;

        // Android SKUs are the iOS ids lowercased, e.g. "Coins_Small" becomes "coins_small".
        androidSkus = new string[iosProductIdentifiers.Length];

        for (int i = 0; i < iosProductIdentifiers.Length; ++i)
        {
            androidSkus[i] = iosProductIdentifiers[i].ToLower();
        }

        currencySymbols = new Dictionary<string, string>();

        currencySymbols.Add("GBP", "£");
        currencySymbols.Add("USD", "$");
        currencySymbols.Add("EUR", "€");

        // Must run before any PlayFab call is made.
        PlayFab.PlayFabSettings.TitleId = TitleId;

        instance = this;

        Coins = 0;
        
        // Runs after Coins and storedCoins are zeroed, so saved values replace those defaults when
        // saved data exists.
        Deserialize();

        Global.DebugLog("Starting Auto-login Process");
    }

    #region PlayFab log in/initialisation

    /// <summary>
    /// Attempt to Log in to PlayFab using the device ID. The CreateAccount flag set to true creates an account linked to that device.
    /// Once logged in, attempt to get the player, store and title data from PlayFab.
    /// 
    /// After that, attempt to initialise the real money products. 
    /// 
    /// When this completes successfully, onSuccess is run.
    /// If any of these stages fail, the error is sent to onFailure.
    /// </summary>
    /// <param name="onSuccess"></param>
    /// <param name="onFailure"></param>
    public void Initialise(System.Action onSuccess, System.Action<PlayFabError> onFailure)
    {
        //HAX - Prevent logging in through Google Play in editor
        if (Application.isEditor)
        {
            // In the editor every stage is marked Synced and success is reported without any
            // network call.
            loggedIn = IAPStatus.Synced;
            playerStatus = IAPStatus.Synced;
            shopStatus = IAPStatus.Synced;
            realMoneyPurchasesStatus = IAPStatus.Synced;
            titleDataStatus = IAPStatus.Synced;

            onSuccess();
            return;
        }

        // A Pending stage means an earlier chain is still running. This call is rejected through
        // NotLoggedInMessage instead of starting a second chain in parallel.
        if ((loggedIn == IAPStatus.Pending) 
            || (playerStatus == IAPStatus.Pending) 
            || (shopStatus == IAPStatus.Pending) 
            || (realMoneyPurchasesStatus == IAPStatus.Pending) 
            || (titleDataStatus == IAPStatus.Pending))
        {
            Global.DebugLogError("Initialise called before last call had completed, ignoring call");
            NotLoggedInMessage(onFailure);
            return;
        }

        // Last link of the chain. It calls InitialiseIAP every time, even when
        // realMoneyPurchasesStatus is already Synced, so store product data is requested again on
        // each Initialise.
        Action onGaveStoredCoins = () =>
        {
            callStatus += "\n Everything Initialized";


            InitialiseIAP(()=>
                {
                    print("IAP initialised");
                    onSuccess();
                }, 
                e=>
                {
                    print(e.ErrorMessage);
                    onFailure(e);
                });

        };

        // Offline coins are pushed before continuing. If that grant fails, onFailure runs and the
        // store step is skipped.
        Action onGotTitleData = () =>
        {
            if (storedCoins > 0)
            {
                //If player had no internet when buying coins, handle the coin transaction 
                UpdateStoredCoins(onGaveStoredCoins, onFailure);
            }
            else
            {
                onGaveStoredCoins();
            }
        };

        // The links are declared in reverse order of execution. Each one skips its fetch when its
        // stage is already Synced and passes control to the next.
        Action onGotShopData = () =>
        {
            if (titleDataStatus != IAPStatus.Synced)
            {
                RetrieveTitleData(onGotTitleData, onFailure);
            }
            else
            {
                onGotTitleData();
            }
        };

        Action onGotPlayerData = () =>
        {
            if (shopStatus != IAPStatus.Synced)
            {
                RetrieveShopData(onGotShopData, onFailure);
            }
            else
            {
                onGotShopData();
            }
        };


        Action onLoggedIn = () =>
        {
            if (playerStatus != IAPStatus.Synced)
            {
                RetrievePlayerInfo(onGotPlayerData, onFailure);
            }
            else
            {
                onGotPlayerData();
            }
        };

        // Login runs again whenever any stage is not Synced, even if loggedIn itself is Synced. A
        // failed shop fetch alone therefore causes a new login on the next call.
        if ((loggedIn != IAPStatus.Synced) 
            || (playerStatus != IAPStatus.Synced) 
            || (shopStatus != IAPStatus.Synced) 
            || (realMoneyPurchasesStatus != IAPStatus.Synced) 
            || (titleDataStatus != IAPStatus.Synced))
        {
            Login(onLoggedIn, onFailure);
        }
        else
        {
            // With everything synced, the chain is walked without logging in. Each fetch is
            // skipped, but InitialiseIAP still runs at the end.
            callStatus = "already synced with server";
            Global.DebugLog(callStatus);
            onLoggedIn();
        }
    }

    /// <summary>
    /// Copies cached catalog price, ownership and discount onto each item that has an entry. Items
    /// with no cached entry keep their current values. The uint price is cast to int.
    /// </summary>
    public void UpdateItems(ItemData[] items)
    {
        foreach (var item in items)
        {
            if (itemValues.ContainsKey(item.playfabID))
            {
                item.cost = (int)itemValues[item.playfabID];
            }
            if (itemsOwned.ContainsKey(item.playfabID))
            {
                item.bought = true;
            }
            if (discountPercentages.ContainsKey(item.playfabID))
            {
                item.discountPercentage = discountPercentages[item.playfabID];
            }
        }
    }

    public void UpdateCoinPacks(CoinPackData[] coinPacks)
    {
        // Coin packs are left unchanged in the editor.
        if (!Application.isEditor)
        {
            foreach (var coinPack in coinPacks)
            {
                // Matches a coin pack to a store product by case-insensitive product id. A pack
                // with no match is skipped with a warning.
                IAPProduct check = realMoneyProducts.Find((IAPProduct p) =>
                {
                    return p.productId.ToUpper() == coinPack.productId.ToUpper();
                });

                if (check == null)
                {
                    Global.DebugLogWarning("Null product for " + coinPack.productId);
                    continue;
                }

                // The "<productId>_COINS" title-data key must exist and hold an integer. The
                // indexer and int.Parse both throw otherwise.
                coinPack.coinsAwarded = int.Parse(titleData[coinPack.productId + coinPackTitlePostfix]);
                coinPack.currencyCode = check.currencyCode;
                coinPack.price = check.price;

                // On iOS the price is reformatted. A known code gets its symbol as a prefix, e.g.
                // "GBP" with "0.99" gives "£0.99", while any other code is appended, as in "0.99
                // CAD".
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    var code = check.currencyCode;

                    if (currencySymbols.ContainsKey(code))
                    {
                        coinPack.price = currencySymbols[code] + check.price;
                    }
                    else
                    {
                        coinPack.price = check.price + " " + check.currencyCode;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Returns false with data set to null when the key is absent, e.g. before title data is
    /// fetched or restored.
    /// </summary>
    public bool TryGetTitleData(string key, out string data)
    {
        if (titleData.ContainsKey(key))
        {
            data = titleData[key];
            return true;
        }
        else
        {
            data = null;
            return false;
        }
    }
    #endregion

    #region PlayFab Buying Access
    /// <summary>
    /// Initialise the IAP manager, and attempt to buy the item with that id using coins 
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="onSuccess"></param>
    /// <param name="onFailure"></param>
    public void BuyItem(string itemId, System.Action onSuccess, System.Action<PlayFabError> onFailure)
    {

        // The editor path charges the cost of PurchaseManager's current item rather than a catalog
        // price. itemId must not already be owned, because Dictionary.Add throws on a duplicate
        // key.
        if (Application.isEditor)
        {
            Coins -= PurchaseManager.sInst.currentPurchaseItem.cost;
            itemsOwned.Add(itemId, true);
            onSuccess();
            return;
        }

        // An overlapping call returns without running either callback.
        if (buyingItem)
        {
            callStatus = "Buy Item called before last call had completed, ignoring call";
            Global.DebugLogError(callStatus);
            return;
        }

        // Deducts the first returned item's unit price locally, so Coins stays close to the server
        // until the next player-info fetch.
        PlayFabClientAPI.PurchaseItemCallback onResult = (r) =>
        {
            callStatus = "item: " + r.Items[0].ItemId + " bought";

            itemsOwned.Add(itemId, true);

            buyingItem = false;
            Coins -= (int)r.Items[0].UnitPrice;

            onSuccess();
        };

        // Marking the shop Unsynced makes the next Initialise fetch the catalogs and prices again.
        ErrorCallback onError = (e) =>
        {
            buyingItem = false;

            callStatus = e.ErrorMessage;
            shopStatus = IAPStatus.Unsynced;

            onFailure(e);
        };

        // Price and catalog version come from the cached dictionaries. itemId must appear in a
        // fetched or restored catalog, or the lookups throw.
        Action buy = () =>
        {
            var request = new PurchaseItemRequest();
            request.ItemId = itemId;
            request.CatalogVersion = itemCatalogues[itemId];
            request.Price = (int)itemValues[itemId];
            request.VirtualCurrency = currencyCode;

            callStatus = "Buying item: " + itemId + "...";
            PlayFabClientAPI.PurchaseItem(request, onResult, onError);
        };


        // Offline coins are pushed before buying, so the server balance includes them when the
        // price is checked.
        Action onCompletedCoinUpdate = () =>
        {
            if (storedCoins > 0)
            {
                UpdateStoredCoins(buy, onFailure);
            }
            else
            {
                buy();
            }
        };



        // Also marks loggedIn Unsynced, so the next Initialise logs in again.
        Action<PlayFabError> onInitialisationFailure = (e) =>
        {
            buyingItem = false;
            loggedIn = IAPStatus.Unsynced;
            onFailure(e);
        };


        // Set before Initialise starts. It is cleared in the result, error and
        // initialisation-failure callbacks.
        buyingItem = true;
        Initialise(onCompletedCoinUpdate, onInitialisationFailure);
    }
    #endregion

    #region PlayFab Methods


    /// <summary>
    /// Add coins, if not logged in, will store coins locally on device for syncing later
    /// </summary>
    /// <param name="amount"></param>
    /// <param name="onSuccess"></param>
    public void AddCoins(int amount, System.Action onSuccess)
    {

        // The editor only changes the local balance.
        if (Application.isEditor)
        {
            Coins += amount;
            onSuccess();
            return;
        };

        // The server balance replaces the local value, so any offline coins already pushed are
        // counted once.
        PlayFabClientAPI.AddUserVirtualCurrencyCallback onResult = (r) =>
        {
            Coins = r.Balance;
            callStatus = "current coin balance: " + Coins;
            addingCoins = false;
            onSuccess();
        };

        // Failure still calls onSuccess, after crediting the amount both to Coins and to
        // storedCoins. For example, adding 50 while offline raises both by 50, and the 50 is
        // pushed on the next Initialise or BuyItem.
        ErrorCallback onFailure = (e) =>
        {
            storedCoins += amount;
            Coins += amount;

            callStatus = e.ErrorMessage;
            addingCoins = false;
            onSuccess();
        };


        // Without a login no request is sent, and the coins go straight onto the offline path.
        if (loggedIn != IAPStatus.Synced)
        {
            PlayFabError fakeError = new PlayFabError();
            fakeError.Error = PlayFabErrorCode.AccountNotFound;
            fakeError.ErrorMessage = "User not connected, storing extra coins on device for syncing later";
            onFailure(fakeError);
            return;
        }
        else if (addingCoins)
        {
            PlayFabError fakeError = new PlayFabError();
            fakeError.Error = PlayFabErrorCode.AccountNotFound;
            fakeError.ErrorMessage = "Adding coins before last call could complete, storing extra coins on device for syncing later";
            onFailure(fakeError);
            return;
        }

        addingCoins = true;

        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest()
        {
            // Amount
            Amount = amount,
            VirtualCurrency = currencyCode
        }, onResult, onFailure);
    }

    /// <summary>
    /// Buys a coin pack using a real money IAP transaction
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="onSuccess"></param>
    /// <param name="onFailure"></param>
    public void BuyCoinPack(string productId, Action onSuccess, Action<PlayFabError> onFailure)
    {

        // Holding either Shift key in the editor forces the failure callback. Otherwise the pack
        // is looked up in SetupManager and its coins are added, and onSuccess runs even when no
        // pack matches.
        if (Application.isEditor)
        {
            Debug.Log("Attempting to buy coins (hold shift to force-fail in editor)");

            if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                var fakeError = new PlayFabError();
                fakeError.Error = PlayFabErrorCode.NotAuthenticated;
                fakeError.ErrorMessage = "Editor test-fail";

                Debug.Log("Testing failure case for purchasing coins (triggered by holding shift in editor)");

                onFailure(fakeError);
                return;
            }

            CoinPackData coinPack = null;

            foreach (CoinPackData cp in SetupManager.sInst.coinPacks)
            {
                if (cp.productId == productId)
                    coinPack = cp;
            }

            if (coinPack != null)
            {
                Coins += coinPack.coinsAwarded;
            }
            else
            {
                Global.DebugLogError("Could not find coin pack with id " + productId);
            }

            onSuccess();

            return;
        }

        // The failure callback is given a null error here, so callers must handle a null argument.
        if (buyingCoinPack)
        {
            Global.DebugLogError("BuyCoinPack called before last call could finish, ignoring call");
            onFailure(null);
            return;
        }

        // The server balance replaces Coins after the purchased coins are granted.
        PlayFabClientAPI.AddUserVirtualCurrencyCallback onPlayfabResult = (r) =>
        {
            Coins = r.Balance;
            buyingCoinPack = false;
            callStatus = "current coin balance: " + Coins;

            onSuccess();
        };

        // The store payment has already gone through, so the pack's coin count is added to
        // storedCoins, though not to Coins, for the next sync to grant. Login and store status are
        // reset so that the next Initialise starts again from login.
        ErrorCallback onPlayfabError = (e) =>
        {
            callStatus = e.ErrorMessage;
            storedCoins += int.Parse(titleData[productId + coinPackTitlePostfix]);

            buyingCoinPack = false;
            realMoneyPurchasesStatus = IAPStatus.Unsynced;
            loggedIn = IAPStatus.Unsynced;

            onFailure(e);
        };

        // Prime31 reports the outcome of the store purchase. On failure no coins are granted and
        // both login and store status are reset.
        Action<bool, string> completionHandler = (success, message) =>
        {
            if (!success)
            {
                buyingCoinPack = false;


                var error = new PlayFabError();
                error.Error = PlayFabErrorCode.PurchaseInitializationFailure;
                error.ErrorMessage = message;

                realMoneyPurchasesStatus = IAPStatus.Unsynced;
                loggedIn = IAPStatus.Unsynced;

                onFailure(error);
                return;
            }

            // The coin amount comes from the same "<productId>_COINS" title-data key that
            // UpdateCoinPacks shows to the player.
            var request = new AddUserVirtualCurrencyRequest();
            request.Amount = int.Parse(titleData[productId + coinPackTitlePostfix]);

            request.VirtualCurrency = currencyCode;

            // Defaults are reported when no store product matches. For example, a store price of
            // "£1,99" loses its symbol, becomes "1.99" and parses to 1.99. A failed parse leaves
            // price at 0.
            string productCurrencyCode = "xx";
            decimal price = 0;
            foreach (IAPProduct p in realMoneyProducts)
            {

                // Compared case-insensitively. If several products match, the last one wins.
                if (p.productId.ToUpper() == productId.ToUpper())
                {
                    // The store's price may carry a currency symbol and a decimal comma.
                    Decimal.TryParse(System.Text.RegularExpressions.Regex.Replace(p.price, "[^0-9.,]", "").Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out price);
                    productCurrencyCode = p.currencyCode;
                }
            }

            // The analytics transaction carries the receipt JSON and signature of the product
            // Prime31 reports as last purchased.
            UnityAnalytics.Transaction(productId, price, productCurrencyCode, IAP.lastPurchasedProduct.originalJson, IAP.lastPurchasedProduct.signature);

            PlayFabClientAPI.AddUserVirtualCurrency(
                request,
                onPlayfabResult,
                onPlayfabError);
        };


        // Runs only after a full Initialise, so title data and store products are loaded when the
        // purchase completes.
        Action onsuccessfulInitialise = () =>
        {
            try
            {
                // Begin the IAP purchase process for the consumable product
                string id = productId;
                // Lowercased to match the SKU form built in Awake.
                id = productId.ToLower();
                Prime31.IAP.purchaseConsumableProduct(id, completionHandler);
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException from the plugin is reported as a purchase failure, and
                // the busy flag is cleared so a retry can start.
                buyingCoinPack = false;
                realMoneyPurchasesStatus = IAPStatus.Unsynced;

                PlayFabError fakeError = new PlayFabError();
                fakeError.Error = PlayFabErrorCode.NoRealMoneyPriceForCatalogItem;
                fakeError.ErrorMessage = "Prime31 failed to work, likely because of missing internet connection";
                onFailure(fakeError);

            }
        };

        Action<PlayFabError> onfailureToInitialise = (e) =>
        {
            // Resets login and store status, so the next attempt runs the chain from login.
            Global.DebugLogWarning("Failed to initialise on coin pack purchase");
            realMoneyPurchasesStatus = IAPStatus.Unsynced;

            loggedIn = IAPStatus.Unsynced;
            buyingCoinPack = false;
            onFailure(e);
        };

        // Set before Initialise. The failure, initialisation-failure and grant callbacks each
        // clear it.
        buyingCoinPack = true;
        Initialise(onsuccessfulInitialise, onfailureToInitialise);

    }
    #endregion


    #region Private PlayFab Methods

    private void NotLoggedInMessage(System.Action<PlayFabError> onFailure)
    {
        // Synthetic error reported when Initialise is rejected because an earlier chain is still
        // running.
        PlayFabError fakeError = new PlayFabError();
        fakeError.Error = PlayFabErrorCode.AccountNotLinked;
        fakeError.ErrorMessage = "Player has not been logged in yet";
        onFailure(fakeError);
    }

    /// <summary>
    /// Initialise Prime31 IAP 
    /// </summary>
    /// <param name="onSuccess"></param>
    /// <param name="onFailure"></param>
    void InitialiseIAP(System.Action onSuccess, System.Action<PlayFabError> onFailure)
    {
        Action<List<IAPProduct>> onGotProducts = (iaps) =>
        {
            callStatus += "\n Real money purchases initialized";

            // A null product list means the store query failed. The stage returns to Unsynced so
            // the next Initialise asks again.
            if (iaps == null)
            {
                realMoneyPurchasesStatus = IAPStatus.Unsynced;

                var fakeError = new PlayFabError();
                fakeError.Error = PlayFabErrorCode.ServerFailedToStart;
                fakeError.ErrorMessage = "Could not get data from either google play or iTunes";
                onFailure(fakeError);
                return;
            }




            // Replaces the whole product list instead of merging it.
            this.realMoneyProducts = iaps;


            callStatus += "\n loaded real money products";

            foreach (IAPProduct i in this.realMoneyProducts)
            {
                callStatus += i.productId + " " + i.price + " " + i.currencyCode;
            }

            realMoneyPurchasesStatus = IAPStatus.Synced;
            onSuccess();
        };
        // Called on each InitialiseIAP, which runs on every completed Initialise chain.
        IAP.init(androidPublicKey);

        // Set before the request, so an overlapping Initialise sees Pending and is rejected.
        realMoneyPurchasesStatus = IAPStatus.Pending;
        IAP.requestProductData(iosProductIdentifiers, androidSkus, onGotProducts);
    }

    void Login(System.Action onSuccess, System.Action<PlayFabError> onFailure)
    {


        PlayFabClientAPI.LoginWithAndroidDeviceIDCallback onAndroidResult = (LoginResult l) =>
        {
            loggedIn = IAPStatus.Synced;

            callStatus = string.Format("PlayFab Authentication Successful! -- Player ID:{0}", l.PlayFabId);
            Global.DebugLog(callStatus);

            onSuccess();
        };

        PlayFabClientAPI.LoginWithIOSDeviceIDCallback onIOSResult = (LoginResult l) =>
        {
            loggedIn = IAPStatus.Synced;

            callStatus = string.Format("PlayFab Authentication Successful! -- Player ID:{0}", l.PlayFabId);
            Global.DebugLog(callStatus);

            onSuccess();
        };

        ErrorCallback onFailed = delegate (PlayFabError e)
        {
            loggedIn = IAPStatus.Unsynced;

            callStatus = string.Format("Error {0}: {1}", e.HttpCode, e.ErrorMessage);
            Global.DebugLogError(callStatus);
            
            onFailure(e);
        };


        // Pending is set before the request, so an overlapping Initialise is rejected.
        loggedIn = IAPStatus.Pending;

        // CreateAccount makes the first login from a device create the PlayFab account linked to
        // its device identifier.
        PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest()
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            OS = SystemInfo.operatingSystem,
            AndroidDevice = SystemInfo.deviceModel,
            CreateAccount = true
        }, onAndroidResult, onFailed);
    }

    void RetrievePlayerInfo(System.Action onSuccess, System.Action<PlayFabError> onFailure)
    {

        PlayFabClientAPI.GetUserCombinedInfoCallback onResult = (r) =>
        {
            // Overwrites Coins with the server balance, replacing the restored value. The indexer
            // throws if the title has no balance in currencyCode.
            Coins = r.VirtualCurrency[currencyCode];

            callStatus = "Current Coins: " + Coins;

            // Server inventory is merged into itemsOwned. Items owned only locally are kept, and
            // duplicates are skipped.
            foreach (ItemInstance item in r.Inventory)
            {
                if (!itemsOwned.ContainsKey(item.ItemId))
                    itemsOwned.Add(item.ItemId, true);
            }

            playerStatus = IAPStatus.Synced;

            onSuccess();
        };

        ErrorCallback onFailed = (e) =>
        {
            callStatus = e.ErrorMessage;
            Global.DebugLogError(e.ErrorMessage);
            playerStatus = IAPStatus.Unsynced;

            onFailure(e);
        };

        playerStatus = IAPStatus.Pending;

        PlayFabClientAPI.GetUserCombinedInfo(new GetUserCombinedInfoRequest()
        {
        }, onResult, onFailed);
    }

    void RetrieveShopData(Action onSuccess, Action<PlayFabError> onFailure)
    {
        // Captured by the shared result callback and counted once per successful response. With
        // three catalogs, only the third success sets Synced and calls onSuccess. With an empty
        // array no request is sent and neither callback runs.
        int cataloguesUpdated = 0;

        PlayFabClientAPI.GetCatalogItemsCallback onResult = (r) =>
        {
            callStatus += "catalogue length " + r.Catalog.Count;

            foreach (CatalogItem i in r.Catalog)
            {
                if (itemValues.ContainsKey(i.ItemId))
                {
                    // An item that appears in more than one catalog keeps the price and version
                    // from the response processed last.
                    itemValues[i.ItemId] = i.VirtualCurrencyPrices[currencyCode];
                }
                else
                {
                    itemValues.Add(i.ItemId, i.VirtualCurrencyPrices[currencyCode]);
                }

                if (itemCatalogues.ContainsKey(i.ItemId))
                {
                    itemCatalogues[i.ItemId] = i.CatalogVersion;
                }
                else
                {
                    itemCatalogues.Add(i.ItemId, i.CatalogVersion);
                }

                // Only CustomData that is not the literal text "null" is parsed. float.Parse uses
                // the device's current culture, unlike the invariant culture used for saved data.
                if (i.CustomData != "null")
                {
                    var dictionary = JSON.Parse(i.CustomData);

                    if (dictionary[discountKey] != null)
                    {
                        discountPercentages[i.ItemId] = float.Parse((string)dictionary[discountKey]);
                    }
                }

                callStatus += i.ItemId + ": " + i.VirtualCurrencyPrices[currencyCode] + "    ";
            }

            cataloguesUpdated++;
            if (cataloguesUpdated == catalogs.Length)
            {

                shopStatus = IAPStatus.Synced;
                onSuccess();
            }
        };

        ErrorCallback onFailed = (e) =>
        {
            shopStatus = IAPStatus.Unsynced;
            callStatus = e.ErrorMessage;
            Global.DebugLogError(e.ErrorMessage);

            onFailure(e);
        };

        shopStatus = IAPStatus.Pending;
        callStatus = "Getting shop data.............";

        foreach (var v in catalogs)
        {
            PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest()
            {
                CatalogVersion = v

            }, onResult, onFailed);
        }
    }

    void RetrieveTitleData(System.Action onSuccess, System.Action<PlayFabError> onFailure)
    {
        PlayFabClientAPI.GetTitleDataCallback onResult = (r) =>
        {
            // Replaces the dictionary as a whole, including any entries restored by Deserialize.
            titleData = r.Data;
            titleDataStatus = IAPStatus.Synced;

            onSuccess();
        };

        ErrorCallback onFailed = (e) =>
        {
            callStatus = e.ErrorMessage;
            Global.DebugLogError(e.ErrorMessage);
            titleDataStatus = IAPStatus.Unsynced;

            onFailure(e);
        };

        titleDataStatus = IAPStatus.Pending;

        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest()
        {

        }, onResult, onFailed);


    }

    /// <summary>
    /// Grants the whole storedCoins amount in one request. If Coins is 150, with 50 of that stored
    /// offline, and the server holds 100, the grant returns 150, so nothing is counted twice.
    /// </summary>
    void UpdateStoredCoins(Action onSuccess, Action<PlayFabError> onFailure)
    {

        PlayFabClientAPI.AddUserVirtualCurrencyCallback onResult = (r) =>
        {
            Coins = r.Balance;
            // Reset only on success. On failure the amount stays for the next attempt.
            storedCoins = 0;
            callStatus = "current coin balance: " + Coins;
            onSuccess();
        };

        ErrorCallback onError = (e) =>
        {
            callStatus = e.ErrorMessage;
            onFailure(e);
        };

        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest()
        {
            // Amount
            Amount = storedCoins,
            VirtualCurrency = currencyCode
        }, onResult, onError);
    }

    #endregion

    #region Save and Load coins

    void OnApplicationQuit()
    {
        // Saving on quit and on pause keeps offline coins if the app is closed before it syncs.
        Serialize();
    }

    void OnApplicationPause()
    {
        Serialize();
    }

    void Deserialize()
    {
        //Assume that the values are stored in the order in which they are serialised
        int tokenIndex = 0;

        // With no saved key, an empty string is returned and nothing is restored.
        string serialisedString = PlayerPrefs.GetString(playerPrefsKey, string.Empty);

        if (string.IsNullOrEmpty(serialisedString))
        {
            Global.DebugLog("No stored IAP data");
            return;
        }

        //Decrypt the data
        serialisedString = RijnaelCryptoHelper.Decrypt(serialisedString, rijnaelKey, rijnaelIV);
        Global.DebugLogWarning(serialisedString);

        //Split the data up 
        string[] tokens = serialisedString.Split(separator);

        //Check the data is good - should have 6 entries separated by pipes 
        if (tokens.Length < 6)
        {
            // Fewer than six fields leaves every field at its Awake default.
            Global.DebugLogError("not enough tokens: " + serialisedString);
            return;
        }

        //Version was stored as index 0 
        int serialisationVersion;
        // A version that fails to parse becomes 0, and the fields after it are still read in the
        // same order.
        int.TryParse(tokens[tokenIndex], NumberStyles.Integer, cultureInfo, out serialisationVersion);

        //Add 1 to the index so it is ready to read the next bit of data
        ++tokenIndex;

        //Add the coins
        int coins;
        // A balance that fails to parse becomes 0.
        int.TryParse(tokens[tokenIndex], NumberStyles.Integer, cultureInfo, out coins);


        Coins = coins;

        ++tokenIndex;


        //Item values was stored at index 2 it is a string containing integer values of the items, 
        //use a '#' seperator as the format is: itemName ¬ bestPrice #.
        if (!string.IsNullOrEmpty(tokens[tokenIndex]))
        {
            // An empty field keeps the current dictionary. A non-empty one replaces it completely.
            itemValues.Clear();

            string[] itemInfo = tokens[tokenIndex].Split(separator2);

            foreach (string item in itemInfo)
            {
                // Each entry is "itemId¬price", e.g. "sword¬100". A price that fails to parse is
                // stored as 0.
                string[] infoTokens = item.Split(separator3);

                uint bestPrice;
                uint.TryParse(infoTokens[1], NumberStyles.Integer, cultureInfo, out bestPrice);

                itemValues.Add(infoTokens[0], bestPrice);
            }
        }

        ++tokenIndex;

        //Title data was stored at index 3 - this follows the form of key ¬ data #
        if (!string.IsNullOrEmpty(tokens[tokenIndex]))
        {
            titleData.Clear();

            string[] keyDataPairs = tokens[tokenIndex].Split(separator2);


            foreach (string pair in keyDataPairs)
            {
                string[] keyData = pair.Split(separator3);
                // Each entry is "key¬data". A data value that contained a separator would split
                // into the wrong pieces.
                titleData.Add(keyData[0], keyData[1]);
            }

        }

        ++tokenIndex;

        //Item owned data was stored at index 4 - item ids separated by #
        if (!string.IsNullOrEmpty(tokens[tokenIndex]))
        {
            itemsOwned.Clear();

            string[] items = tokens[tokenIndex].Split(separator2);

            foreach (string ownedItem in items)
            {
                // Each entry is one item id, and duplicates would make Add throw.
                itemsOwned.Add(ownedItem, true);
                print("item owned " + ownedItem);
            }
        }

        ++tokenIndex;

        //Restore the coins which were acquired on the device but not synced online yet
        if (!string.IsNullOrEmpty(tokens[tokenIndex]))
        {
            int storedCoinsInt = 0;
            // A value that fails to parse leaves storedCoins at 0.
            int.TryParse(tokens[tokenIndex], NumberStyles.Integer, cultureInfo, out storedCoinsInt);
            storedCoins = storedCoinsInt;
        }

    }

    void Serialize()
    {
        // Builds six '|' fields in the order Deserialize reads them. For example, version 1, 250
        // coins, sword priced 100, title key PACK1_COINS set to 500, sword owned and nothing
        // stored gives "1|250|sword¬100|PACK1_COINS¬500|sword|0".
        StringBuilder builder = new StringBuilder();

        //Store the version number - not necessarily needed right now but may help in future
        builder.Append(serialisationVersionNumber.ToString(cultureInfo));
        // The literal "|" equals separator, so the two ways of writing it give the same output.
        builder.Append("|");

        //Store how many coins this player has
        builder.Append(Coins.ToString(cultureInfo));
        builder.Append("|");


        //Store the item values locally
        int count = 0;
        //First store every item value, seperated with a '#'
        foreach (var v in itemValues)
        {
            count++;
            builder.Append(v.Key);
            builder.Append(separator3);

            builder.Append(v.Value);

            // Adding '#' only between entries avoids a trailing separator. An empty dictionary
            // writes an empty field, which Deserialize skips.
            if (count < itemValues.Count)
                builder.Append(separator2);
        }


        // This separator is written even when no items were saved, so the field count stays at
        // six.
        builder.Append(separator);


        count = 0;
        //Now store title data with a key, value format separated by a '#'
        foreach (var v in titleData)
        {
            count++;
            builder.Append(v.Key);
            builder.Append(separator3);
            builder.Append(v.Value);

            if (count < titleData.Count)
                builder.Append(separator2);
        }

        builder.Append(separator);

        //organise the items owned into using a '#' split
        count = 0;
        foreach (var v in itemsOwned)
        {
            count++;
            builder.Append(v.Key);

            if (count < itemsOwned.Count)
                builder.Append(separator2);
        }

        builder.Append(separator);


        //Finally add the coins whic hhave been aquired on the device but not online yet
        builder.Append(storedCoins.ToString(cultureInfo));

        Global.DebugLogWarning(builder.ToString());

        //Encrypt the data using the Rijnael algorithm
        string encrypted = RijnaelCryptoHelper.Encrypt(builder.ToString(), rijnaelKey, rijnaelIV);

        // PlayerPrefs.Save writes the data to disk now, instead of waiting for Unity's normal save
        // on exit.
        PlayerPrefs.SetString(playerPrefsKey, encrypted);
        PlayerPrefs.Save();
    }

    #endregion

}
