/*
 * Keeps the on-screen coin count in step with IAPManager's balance. Update polls the balance, and
 * on a change UpdateCoins sets the number text and tells every registered CostIndicator to
 * refresh. The indicator list is static, so indicators can register in their own Awake before this
 * instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

// A manager to hold game coins for this user
public class CoinsManager : MonoBehaviour
{
    public static CoinsManager sInst;
    public NumberText coinsText;
    public UnityEngine.UI.Button buyCoinPackButton;

    private static List<CostIndicator> costs = new List<CostIndicator>();
    
    private int coins;
    
    private bool initialised;

    // Use this for initialization
    void Awake()
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
        sInst = this;
    }

    public static void RegisterCostIndicator(CostIndicator ci)
    {
        costs.Add(ci);
    }
    
    // Update is called once per frame
    public void Update()
    {
        if (coins != IAPManager.instance.Coins)
        {
            UpdateCoins();
        }
    }

    public void UpdateCoins()
    {
        coins = IAPManager.instance.Coins; 
        if (!initialised)
        {
            // The true flag is passed only with the first value shown; later changes call
            // SetNumber without it.
            coinsText.SetNumber(coins, true);
            initialised = true;
        }
        else
        {
            coinsText.SetNumber(coins);
        }

        foreach (CostIndicator ci in costs)
        {
            ci.UpdateStatus();
        }
    }
}
