/*
 * Holds a shop item's coin cost and bought flag, and shows the cost as plain number text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CostButton : MonoBehaviour
{
    public TextAccessor costText;
    public int cost;
    public bool bought;

    public void SetCost(int newCost, bool newBought)
    {
        cost = newCost;
        bought = newBought;
        costText.text = cost.ToString();
    }
}
