/*
 * Shows how many of the equipped bait the player holds, or blank if it is not in Consumables. The
 * count updates whenever the inventory raises onBaitUsed, and the handler is removed on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaitAmountIndicator : MonoBehaviour {
	public Text text;

	private void Start() {
		PlayerInventory inv = UserPlayerConfigure.Instance.UserInventory;
		if (inv.Consumables.ContainsKey(inv.EquippedBait)) {
			text.text = string.Empty + inv.Consumables[inv.EquippedBait];
		} else {
			text.text = string.Empty;
		}
		UserPlayerConfigure.Instance.UserInventory.onBaitUsed += OnBaitUse;
	}

	private void OnDestroy() {
		UserPlayerConfigure.Instance.UserInventory.onBaitUsed -= OnBaitUse;
	}

	private void OnBaitUse(ItemManager.Item item) {
		text.text = UserPlayerConfigure.Instance.UserInventory.GetConsumableAmount(item.id).ToString();
	}

}
