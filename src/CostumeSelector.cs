using UnityEngine;
using UnityEngine.UI.Extensions;

/// <summary>
/// The llama and costume pickers of one player's select screen. SetLlamaSettings hands the picks
/// to that player.
/// </summary>
public class CostumeSelector : MonoBehaviour
{
	/// <summary>
	/// Index into AimGameManager's players.
	/// </summary>
	public int playerNo;
	/// <summary>
	/// Page i is llama character i.
	/// </summary>
	public ScrollSnap llamaSelector;
	/// <summary>
	/// Page i is SetupManager's items[i]. An item with no prefab name stands for no costume.
	/// </summary>
	public ScrollSnap costumeSelector;

	/// <summary>
	/// Gives the player the llama and costume on the current pages. A page off the ends picks no
	/// costume, and leaves the llama as it was.
	/// </summary>
	public void SetLlamaSettings()
	{
		AimPlayer player = AimGameManager.sInst.players[playerNo];

		int llamaIdx = llamaSelector.CurrentScreen();
		if (llamaIdx >= 0)
			player.SelectCharacter(llamaIdx);

		ItemData[] items = SetupManager.sInst.items;
		int costumeIdx = costumeSelector.CurrentScreen();
		string costume = string.Empty;
		if (costumeIdx >= 0 && costumeIdx < items.Length && !string.IsNullOrEmpty(items[costumeIdx].prefabName))
			costume = items[costumeIdx].prefabName;

		player.currentCostume = costume;
		Global.DebugLog("Player " + (playerNo + 1) + " llama " + player.characterIdx + " costume '" + costume + "'");
	}
}
