/*
 * Shop button for one coin pack, plus a serializable record describing a pack. SetButton fills in
 * the label texts and image. PressBuy tells ScreenManager a purchase has started, then asks
 * IAPManager to buy the stored productId with ScreenManager's success and failure callbacks.
 */
using PlayFab;
using System;
using UnityEngine;

// A button to represent a coin pack in the shop
public class CoinPackBuyButton : MonoBehaviour
{
    public string productId;

    public TextAccessor packName;
    public TextAccessor packCost;
    public TextAccessor packCoinCount;
    public ImageAccessor coinImage;

    public void SetButton(string newProductId, string newPackName, string newPackCost, int newPackCoinCount, Texture2D image)
    {
        productId = newProductId;
        // Only the pack name goes through Localization; the cost text is shown as given.
        packName.text = Localization.GetText(newPackName);
        packCost.text = newPackCost;
        packCoinCount.text = newPackCoinCount.ToString();
        coinImage.image = image;
    }

    public void PressBuy()
    {
        ScreenManager.sInst.CoinPackBuy_Start();
        IAPManager.instance.BuyCoinPack(productId, ScreenManager.sInst.CoinPackBuy_OnSuccess, ScreenManager.sInst.CoinPackBuy_OnFailure);
    }
}

// Data container
[Serializable]
public class CoinPackData
{
    public string productId;
    public string name;
    public string price; // formatted value
    public string currencyCode;
    public int coinsAwarded;
}
