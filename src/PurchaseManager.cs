/*
 * Handles buying shop items with coins. StartItemPurchase remembers the item and the current
 * screen, then shows the buy popup or the not-enough-coins popup depending on the balance. Buying
 * goes through IAPManager with success and failure callbacks, and a reward video can add coins and
 * move the player on to the buy popup. hidTick and hidBack record which screen sets were hidden
 * under popups so ClosePurchase can show them again. RefreshScreens hides every purchase popup,
 * refreshes the item views and returns to the remembered screen.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;

public class PurchaseManager : MonoBehaviour {

	public static PurchaseManager sInst;

	public ItemData currentPurchaseItem;

	public TextAccessor itemName, itemDescription, itemCost;
	public ImageLoader itemImage;

	public TextAccessor boughtItemName;
	public ImageLoader itemBoughtImage;

	public TextAccessor requirementsText;
	public ImageLoader notEnoughItemImage;

	public TextAccessor advertButtonText;

	public GameObject advertButton, buyCoinsButton, closeNotEnoughPopupButton;
	public GameObject buyButton, buySpinner;

	/// <summary>
	/// Stops a second BuyItem request while one is pending. It is cleared by either callback or by
	/// RefreshScreens.
	/// </summary>
	private bool buying = false;
	private bool bought = false;

	private bool hidTick;
	private bool hidBack;

	#region Singleton

	void Awake() {
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	#endregion

	/// <summary>
	/// The screen that was current before the purchase began. RefreshScreens restores it when
	/// setCurrentScreen is true.
	/// </summary>
	private ScreenManager.eScreens lastScreen;

	#region Purchase

	public void StartItemPurchase(GridElement item) {
		currentPurchaseItem = item.itemData;
		lastScreen = ScreenManager.sInst.currentScreen;

		ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_CREST);

		// A cost equal to the balance counts as affordable, e.g. cost 50 with 50 coins goes
		// straight to the buy popup.
		if(currentPurchaseItem.cost <= IAPManager.instance.Coins)
			ItemPurchase();
		else
			NotEnoughPurchase (false);
	}

	public void ItemPurchase()
	{
		ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_PURCHASE_BUY);
		ScreenManager.sInst.SetCurrentScreen(ScreenManager.eScreens.ES_PURCHASE_BUY);

		// The select set is hidden under the popup. hidTick records this so ClosePurchase shows it
		// again, also when the not-enough popup hid it first.
		hidTick |= ScreenManager.sInst.IsScreenActive(ScreenManager.eScreens.ES_SELECT_SET);
		if(hidTick)
			ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_SELECT_SET);

		itemName.text = string.Format(Localization.GetText("#PURCHASE_ITEM_QUESTION"), Localization.GetText(currentPurchaseItem.itemName));
		itemDescription.text = Localization.GetText(currentPurchaseItem.itemDescription);
		// Rich-text tags put a coin sprite and a small x before the number.
		itemCost.text = string.Format("<sprite=1><size=26>x</size>{0}", currentPurchaseItem.cost);
		itemImage.SetImage(currentPurchaseItem.imageName);

		buyButton.SetActive(true);
		buySpinner.SetActive(false);
	}

	/// <summary>
	/// With justUpdate true, this only refreshes the text and buttons of a popup that is already
	/// open, as ReturnFromAdvert does when coins are still short.
	/// </summary>
	public void NotEnoughPurchase(bool justUpdate)
	{
		Global.DebugLog("IAP status: " + IAPManager.instance.realMoneyPurchasesStatus);

		if(!justUpdate)
		{
			ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_PURCHASE_NOT_ENOUGH);
			ScreenManager.sInst.SetCurrentScreen(ScreenManager.eScreens.ES_PURCHASE_NOT_ENOUGH);

			// Plain assignment starts the tracking afresh, and ItemPurchase later ORs into it.
			hidTick = ScreenManager.sInst.IsScreenActive(ScreenManager.eScreens.ES_SELECT_SET);
			if(hidTick)
				ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_SELECT_SET);
		}

		requirementsText.text = string.Format(Localization.GetText("#PURCHASE_NOT_ENOUGH_REQUIREMENTS"), Localization.GetText("#GENERAL_COIN_PREFIX"),  currentPurchaseItem.cost, Localization.GetText(currentPurchaseItem.itemName));
		notEnoughItemImage.SetImage(currentPurchaseItem.imageName);

		advertButtonText.text = string.Format(Localization.GetText("#PURCHASE_COINS_FOR_VIDEO"), Settings.sInst.videoCoinReward);
		// The advert is offered only if one video reward would cover the cost, e.g. cost 60 with
		// 40 coins and a reward of 25 shows it, since 60 <= 65.
		advertButton.SetActive(currentPurchaseItem.cost <= IAPManager.instance.Coins + Settings.sInst.videoCoinReward);
		// The close button shows only when neither the coin-purchase button nor the advert button
		// is active, so the popup keeps at least one of these buttons.
		closeNotEnoughPopupButton.SetActive(!buyCoinsButton.activeSelf && !advertButton.activeSelf);
	}

	public void BuyButtonClicked() {
		if(!buying)
		{
			buying = true;

			UnityAnalyticsIntegration.Track("BuyItemClicked", new Dictionary<string,object>{
				{ "Item", currentPurchaseItem.itemName }
			});

			buyButton.SetActive(false);
			// The spinner stands in for the buy button until SuccessfulPurchase or OnPurchaseFail
			// swaps them back.
			buySpinner.SetActive(true);

			IAPManager.instance.BuyItem(sInst.currentPurchaseItem.playfabID, SuccessfulPurchase, OnPurchaseFail);
		}
	}

	public void  AdvertShowButtonClicked()
	{
		// If ShowVideo returns false, the error message is queued straight away.
		if(!AdManager.sInst.ShowVideo(ReturnFromAdvert))
			MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ADVERT_FAIL"));

		UnityAnalyticsIntegration.Track("ExtraCoinsAdRequested", null);
	}

	public void ReturnFromAdvert(bool success)
	{
		if(success)
		{
			IAPManager.instance.AddCoins(Settings.sInst.videoCoinReward, OnAddedCoinsSuccess);

			UnityAnalyticsIntegration.Track("ExtraCoinsAdViewCompleted", null);
		}
		else
		{
			MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ADVERT_FAIL"));
			UnityAnalyticsIntegration.Track("ExtraCoinsAdViewFail", null);
		}

		// Chooses the popup from the current Coins value whether or not the advert succeeded. The
		// buy popup replaces the not-enough one once the balance covers the cost.
		if(currentPurchaseItem.cost <= IAPManager.instance.Coins)
		{
			ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_PURCHASE_NOT_ENOUGH);
			ItemPurchase();
		}
		else
			NotEnoughPurchase(true);
	}

	public void DoublerAdvertButtonClicked() {
		UnityAnalyticsIntegration.Track("CoinDoublerAdRequested", null);
		if(!AdManager.sInst.ShowVideo(ReturnFromDoublerAdvert))
			MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ADVERT_FAIL"));
	}

	public void ReturnFromDoublerAdvert(bool success)
	{
		if(success)
		{
			FinalResultsController.sInst.DoubleCoinsEarned();
			UnityAnalyticsIntegration.Track("CoinDoublerAdViewCompleted", null);
		}
		else
		{
			MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_ADVERT_FAIL"));
			UnityAnalyticsIntegration.Track("CoinDoublerAdViewFailed", null);
		}
	}

	void OnAddedCoinsSuccess() {
		Global.DebugLog("Successfully added coins to account");
	}

	public void SuccessfulPurchase()
	{
		UpdateIAPs();

		CoinsManager.sInst.Update();

		buying = false;
		buyButton.SetActive(true);
		buySpinner.SetActive(false);

		ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_PURCHASE_BUY);

		// The back set is hidden under the bought popup, and hidBack lets ClosePurchase restore
		// it.
		if(ScreenManager.sInst.IsScreenActive(ScreenManager.eScreens.ES_BACK_SET))
		{
			ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_BACK_SET);
			hidBack = true;
		}

		ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_PURCHASE_BOUGHT);
		ScreenManager.sInst.SetCurrentScreen(ScreenManager.eScreens.ES_PURCHASE_BOUGHT);

		itemBoughtImage.SetImage(currentPurchaseItem.imageName);
		boughtItemName.text = string.Format(Localization.GetText("#PURCHASE_ITEM_BOUGHT"), Localization.GetText(currentPurchaseItem.itemName));
		bought = true;

		SoundManager.sInst.PlaySound("UI_purchase_made");

		UnityAnalyticsIntegration.Track("BuyItemSuccess", new Dictionary<string,object>{
			{ "Item", currentPurchaseItem.itemName }
		});
	}

	private void OnPurchaseFail(PlayFabError error)
	{
		buying = false;
		buyButton.SetActive(true);
		buySpinner.SetActive(false);

		MessageManager.sInst.QueueMessage(Localization.GetText("#ERROR_PURCHASE_FAILED"));

		Global.DebugLog("Failed to purchase item: " + error.ErrorMessage);

		UnityAnalyticsIntegration.Track("BuyItemFailed", new Dictionary<string,object>{
			{ "Item", currentPurchaseItem.itemName }
		});
	}
	//return to prev screen
	public void ClosePurchase () {
		// Shows again the select set that ItemPurchase or NotEnoughPurchase hid.
		if(hidTick)
		{
			ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_SELECT_SET);
			hidTick = false;
		}

		if(hidBack)
		{
			ScreenManager.sInst.ShowScreenSingle(ScreenManager.eScreens.ES_BACK_SET);
			hidBack = false;
		}

		RefreshScreens(true);
	}

	#endregion

	/// <summary>
	/// Refreshes the survival items, both multiplayer ball screens, the multiplayer set and the
	/// arenas. It then hides all four purchase screens, whichever of them are open.
	/// </summary>
	public void RefreshScreens(bool setCurrentScreen = true) {
		AimGameManager.sInst.pssSurvival.RefreshItems();
		AimGameManager.sInst.pssMultiplayer[0].RefreshItems();
		AimGameManager.sInst.pssMultiplayer[1].RefreshItems();
		AimGameManager.sInst.pssMultiplayerSet.RefreshItems();
		ArenaSelectManager.sInst.RefreshItems();

		ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_PURCHASE_BOUGHT);
		ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_PURCHASE_BUY);
		ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_PURCHASE_NOT_ENOUGH);
		ScreenManager.sInst.HideScreenSingle(ScreenManager.eScreens.ES_POPUP_BACKGROUND_CREST);

		// CheatUnlockAll passes false, so the current screen and the buying flag are left alone.
		if(setCurrentScreen)
		{
			buying = false;
			ScreenManager.sInst.SetCurrentScreen(lastScreen);
		}
	}

	public void CheatUnlockAll() {
		// Marks every entry in the four item lists as bought locally, with no IAPManager call,
		// then refreshes the views.
		foreach(ItemData item in SetupManager.sInst.items)
			item.bought = true;

		foreach(ItemData item in SetupManager.sInst.balls)
			item.bought = true;

		foreach(ItemData item in SetupManager.sInst.arenas1P)
			item.bought = true;

		foreach(ItemData item in SetupManager.sInst.arenasMP)
			item.bought = true;

		RefreshScreens(false);
	}

	/// <summary>
	/// Passes each of the four item lists and the coin packs to IAPManager to update.
	/// </summary>
	public void UpdateIAPs() {
		IAPManager.instance.UpdateItems(SetupManager.sInst.items);
		IAPManager.instance.UpdateItems(SetupManager.sInst.balls);
		IAPManager.instance.UpdateItems(SetupManager.sInst.arenas1P);
		IAPManager.instance.UpdateItems(SetupManager.sInst.arenasMP);
		IAPManager.instance.UpdateCoinPacks(SetupManager.sInst.coinPacks);
	}
}
