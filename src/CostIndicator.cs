/*
 * Shows an item's coin cost and plays an animation for whether the player can pay it now, could
 * pay it after a video reward, or cannot pay it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostIndicator : MonoBehaviour
{
    public TextAccessor text;
    int cost;
    string[] animNames =
    {
        "CoinButtonAfford",
        "CoinButtonNeedAd",
        "CoinButtonCannotAfford"
    };
    
    private void Awake()
    {
        // IMPORTANT! This must be registered before primary initialisation
        CoinsManager.RegisterCostIndicator(this);
    }

    public void Set(int value, bool bought)
    {
        text.text = Localization.GetText("#ITEM_COIN_PREFIX") + value.ToString();
        // Hidden when the item is already bought or costs nothing.
        gameObject.SetActive(!bought && value > 0);
        cost = value;
    }

    public void UpdateStatus()
    {
        int index;
        // With 120 coins and a videoCoinReward of 50, a cost of 100 is affordable, 150 needs an
        // ad, and 200 cannot be afforded.
        if (cost <= IAPManager.instance.Coins)
        {
            index = 0;
        }
        else if (cost <= IAPManager.instance.Coins + Settings.sInst.videoCoinReward)
        {
            index = 1;
        }
        else
        {
            index = 2;
        }

        GetComponent<Animator>().Play(animNames[index]);
    }
}
