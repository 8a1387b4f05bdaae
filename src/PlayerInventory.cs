/*
 * Holds the player's money, owned gear, consumable counts and the key of the item equipped in each
 * slot, all stored as item id strings resolved through ItemManager.Instance. Adding gear or
 * consumables can auto-equip into empty slots, and each slot setter raises its own event, which
 * the constructor also forwards to the general onItemEquipped event. Money changes go through a
 * clamping property that notifies listeners, and equipping an item while a networked client also
 * sends its key to the server.
 */
using UnityEngine;
using UnityEngine.Networking;
using NetworkSystem = UnityEngine.Networking.NetworkSystem;

using System.Collections.Generic;

public class PlayerInventory {

	public delegate void MoneyEvent(int money);
	public delegate void InventoryEvent(ItemManager.Item item);

	public MoneyEvent onMoneyAmountChange;
	public InventoryEvent onItemEquipped;
	public InventoryEvent onJigEquipped;
	public InventoryEvent onHookEquipped;
	public InventoryEvent onDrillEquipped;
	public InventoryEvent onLureEquipped;
	public InventoryEvent onRodEquipped;
	public InventoryEvent onLureUsed;
	public InventoryEvent onBaitUsed;

	private int money = 0;
	private string equippedRod= string.Empty, equippedJig = string.Empty, equippedLure = string.Empty, equippedDrill = string.Empty, equippedBait = string.Empty, equippedHook = string.Empty;
	/// <summary>
	/// Ids of owned non-consumable items, each stored once.
	/// </summary>
	private List<string> ownedGear;
	/// <summary>
	/// Consumable id to remaining count; zero-count entries stay in the dictionary.
	/// </summary>
	private Dictionary<string, int> ownedConsumables;

	//HUNTERS
	public InventoryEvent onItemGain;
	public InventoryEvent onConsumableGain;

	public PlayerInventory() {
		ownedGear = new List<string> ();
		ownedConsumables = new Dictionary<string, int> ();

		// Routes every slot-specific equip event except bait through onItemEquipped, so one
		// subscription hears all of them.
		onJigEquipped += OnItemEquipped;
		onHookEquipped += OnItemEquipped;
		onDrillEquipped += OnItemEquipped;
		onLureEquipped += OnItemEquipped;
		onRodEquipped += OnItemEquipped;
	}

	private void OnItemEquipped(ItemManager.Item item) {
		if(onItemEquipped != null) {
			onItemEquipped (item);
		}
	}

	/// <summary>
	/// onItemGain fires on every call, even for gear already owned; the key is stored only once.
	/// </summary>
	public void AddGear(string key) {
		if(!ownedGear.Contains(key)) {
			ownedGear.Add (key);
		}

		if(onItemGain != null) {
			onItemGain(ItemManager.Instance.GetItem(key));
		}

		switch (ItemManager.Instance.GetItemType(key)) {
		case ItemManager.DRILL:
			// Reads the field, not the property, because the EquippedDrill getter never returns an
			// empty value.
			if(string.IsNullOrEmpty(equippedDrill) && ItemManager.Instance.GetItem(key) != null) {
				EquippedDrill = key;
			}
			break;
		case ItemManager.JIG_MORMUSHKA:
		case ItemManager.JIG_BALANCE:
		case ItemManager.JIG_VERTICAL:
		case ItemManager.JIG_SPOON:
		case ItemManager.JIG_SPINNER:
			if(string.IsNullOrEmpty(EquippedJig) && ItemManager.Instance.GetItem(key) != null) {
				EquippedJig = key;
			}
			break;
		case ItemManager.LURE:
			if(string.IsNullOrEmpty(EquippedLure) && ItemManager.Instance.GetItem(key) != null) {
				EquippedLure = key;
			}
			break;
		case ItemManager.ROD:
			if(string.IsNullOrEmpty(EquippedRod) && ItemManager.Instance.GetItem(key) != null) {
				EquippedRod = key;
			}
			break;
		case ItemManager.HOOK:
			if(string.IsNullOrEmpty(EquippedHook) && ItemManager.Instance.GetItem(key) != null) {
				EquippedHook = key;
			}
			break;
		}
	}

	public int GetConsumableAmount(string key) {
		if(ownedConsumables.ContainsKey (key)) {
			return ownedConsumables[key];
		} else {
			return -1;
		}
	}

	/// <summary>
	/// A lure with a positive amount is always equipped, replacing the current one, while bait is
	/// equipped only into an empty slot. Amounts are added to any existing count, so a negative
	/// amount lowers it.
	/// </summary>
	public void AddConsumable(string key, int amount) {
		
		if(onConsumableGain != null) {
			onConsumableGain(ItemManager.Instance.GetItem(key));
		}

		if(amount > 0 && ItemManager.Instance.GetItemType(key) == ItemManager.LURE) {
			EquippedLure = key;
		}

		if(ItemManager.Instance.GetItem(key).type == ItemManager.BAIT) { //Equip bait if none is equpped
			if(string.IsNullOrEmpty(EquippedBait)) {
				EquippedBait = key;
			}
		}

		if(ownedConsumables.ContainsKey(key)) {
			ownedConsumables[key] += amount;
		} else {
			ownedConsumables.Add (key, amount);
		}
	}

	/// <summary>
	/// Gives the starting gear, 20 of bait index 1, and 1000 money; money is written to the field,
	/// so onMoneyAmountChange is not raised here.
	/// </summary>
	public void InitInventory() {
		Debug.Log ("Init inventory");
		//equip default items
		AddGear (ItemManager.Instance.GetItemID (ItemManager.JIG_BALANCE, ItemManager.DEFAULT_BALANCED));
		AddGear (ItemManager.Instance.GetItemID (ItemManager.JIG_MORMUSHKA, ItemManager.DEFAULT_MORMUSHKA));
		AddGear (ItemManager.Instance.GetItemID (ItemManager.DRILL, ItemManager.DEFAULT_DRILL));
		AddGear (ItemManager.Instance.GetItemID (ItemManager.ROD, ItemManager.DEFAULT_ROD));
		AddGear (ItemManager.Instance.GetItemID (ItemManager.HOOK, ItemManager.DEFAULT_HOOK));

		AddConsumable (ItemManager.Instance.GetItemID (ItemManager.BAIT, 1), 20);

		money = 1000;
	}

	/// <summary>
	/// Spinners and spoons come from GetItemList, so at most five of each; the other types walk
	/// indices 1 through their count, reaching every item only when indices run from 1 without
	/// gaps.
	/// </summary>
	public void OpenEverything() {
		foreach(ItemManager.Item item in ItemManager.Instance.GetItemList(ItemManager.JIG_SPINNER)) {
			AddGear(item.id);
		}

		foreach(ItemManager.Item item in ItemManager.Instance.GetItemList(ItemManager.JIG_SPOON)) {
			AddGear(item.id);
		}

		for (int i = 1; i <= ItemManager.Instance.AmountOfBalanceJigs; i++) {
			AddGear(ItemManager.Instance.GetItemID(ItemManager.JIG_BALANCE, i));
		}
		for (int i = 1; i <= ItemManager.Instance.AmountOfMormushkaJigs; i++) {
			AddGear(ItemManager.Instance.GetItemID(ItemManager.JIG_MORMUSHKA, i));
		}

		for (int i = 1; i <= ItemManager.Instance.AmountOfVerticalJigs; i++) {
			AddGear(ItemManager.Instance.GetItemID(ItemManager.JIG_VERTICAL, i));
		}
		for (int i = 1; i <= ItemManager.Instance.AmountOfRods; i++) {
			AddGear(ItemManager.Instance.GetItemID(ItemManager.ROD, i));
		}
		for (int i = 1; i <= ItemManager.Instance.AmountOfDrills; i++) {
			AddGear(ItemManager.Instance.GetItemID(ItemManager.DRILL, i));
		}
		for (int i = 1; i <= ItemManager.Instance.AmountOfHooks; i++) {
			AddGear(ItemManager.Instance.GetItemID(ItemManager.HOOK, i));
		}
		for (int i = 1; i <= ItemManager.Instance.AmountOfBaits; i++) {
			string id = (ItemManager.Instance.GetItemID (ItemManager.BAIT, i));
			AddConsumable (id, 90);
			// Overwrites the sum AddConsumable produced so each bait ends at exactly 90.
			ownedConsumables [id] = 90; //HuntersOnly
		}
		for (int i = 1; i <= ItemManager.Instance.AmountOfLures; i++) {
			string id = (ItemManager.Instance.GetItemID (ItemManager.LURE, i));
			AddConsumable (id, 90); //HuntersOnly
			ownedConsumables [id] = 90;
		}
	}

	/// <summary>
	/// Returns a copy, so changing the array doesn't change owned gear.
	/// </summary>
	public string[] Gear {
		get {
			return ownedGear.ToArray ();
		}
	}

	/// <summary>
	/// Returns the live dictionary; callers can change counts directly.
	/// </summary>
	public Dictionary<string, int> Consumables {
		get {
			return ownedConsumables;
		}
	}

	/// <summary>
	/// Consumables count as owned only while their count is above zero.
	/// </summary>
	public bool Contains(string key) {
		bool owned= ownedGear.Contains(key) || ((Consumables.ContainsKey (key)) && (Consumables[key] > 0));
		return owned;
	}

	/// <summary>
	/// Bait is not checked; with no drill set, "#DRILL_1" reports as equipped because of the
	/// EquippedDrill getter.
	/// </summary>
	public bool IsEquipped(string key) {
		return key == EquippedDrill || key == EquippedJig || key == EquippedLure || key == EquippedRod || key == equippedHook;
	}

	/// <summary>
	/// Lowers the count by one without going below zero, raises the lure or bait used event, and
	/// returns the remaining count, or -1 for a key never added.
	/// </summary>
	public int UseConsumable(string key) {
		if(Consumables.ContainsKey (key)) {
			Consumables[key] = Mathf.Clamp (Consumables[key] - 1, 0, int.MaxValue);


			ItemManager.Item item = ItemManager.Instance.GetItem(key);
			switch (item.type) {
				case ItemManager.LURE:
					if (onLureUsed != null) {
						onLureUsed (item);
					}
					break;
				case ItemManager.BAIT:
					if (onBaitUsed != null) {
						onBaitUsed (item);
					}
					break;			
				default:
					break;
			}

			return Consumables[key];

		} else {
			return -1;
		}		
	}

	/// <summary>
	/// Negative totals are clamped to 0 and listeners receive the stored value.
	/// </summary>
	public int Money {
		get {
			return money;
		}
		set {
			money = Mathf.Clamp (value, 0, int.MaxValue);
			if(onMoneyAmountChange != null) {
				onMoneyAmountChange(money);
			}
		}
	}

	/// <summary>
	/// Negative amounts are treated as 0, so this never lowers money; the achievement counter gets
	/// the clamped amount.
	/// </summary>
	public void AddMoney(int amount) {
		amount = Mathf.Clamp (amount, 0, int.MaxValue);
		Money += amount;

		AchievementManager.Instance.MoneyEarned += amount;
	}

	/// <summary>
	/// The achievement counter records the requested amount even when money is already lower.
	/// </summary>
	public void RemoveMoney(int amount) {
		amount =  Mathf.Clamp(amount, 0, int.MaxValue);
		Money -= amount;

		AchievementManager.Instance.MoneyUsed += amount;
	}

	/// <summary>
	/// Unlike AddGear, this replaces whatever is in the slot; equipping bait also raises
	/// onBaitUsed.
	/// </summary>
	public void EquipItem(string key) {
		if(string.IsNullOrEmpty(key)) {
			return;
		}
		ItemManager.Item item = ItemManager.Instance.GetItem (key);
		if(item == null) {
			Debug.LogWarning ("Cannot equip item[" + key + "]");
			return;
		}
			
		switch (item.type) {
		case ItemManager.DRILL:
			EquippedDrill = key;
			break;
		case ItemManager.JIG_MORMUSHKA:
		case ItemManager.JIG_BALANCE:
		case ItemManager.JIG_VERTICAL:
		case ItemManager.JIG_SPOON:
		case ItemManager.JIG_SPINNER:
			EquippedJig = key;
			break;
		case ItemManager.LURE:
			EquippedLure = key;
			break;
		case ItemManager.BAIT:
			EquippedBait = key;
			if (onBaitUsed != null) {
				onBaitUsed (ItemManager.Instance.GetItem (key));
			}
			break;
		case ItemManager.ROD:
			EquippedRod = key;
			break;
		case ItemManager.HOOK:
			EquippedHook = key;
			break;
		}


		// Only a connected client that is not also the server sends the key, as a string message
		// with id 209.
		if (Configure.Instance.IsOnline && !NetworkServer.active) {
			NetworkSystem.StringMessage message = new NetworkSystem.StringMessage();
			message.value = key;
			NetworkManager.singleton.client.Send (209, message);
		}
	}

	public string EquippedRod {
		get {
			return equippedRod;
		}
		set {
			equippedRod = value;

			if(onRodEquipped != null) {
				onRodEquipped (ItemManager.Instance.GetItem(equippedRod));
			}
		}
	}

	public string EquippedJig {
		get {
			return equippedJig;
		}
		protected set {
			equippedJig = value;

			if(onJigEquipped != null) {
				onJigEquipped (ItemManager.Instance.GetItem(equippedJig));
			}
		}
	}

	public string EquippedLure {
		get {
			return equippedLure;
		}
		protected set {
			equippedLure = value;

			if(onLureEquipped != null) {
				onLureEquipped (ItemManager.Instance.GetItem(equippedLure));
			}
		}
	}

	/// <summary>
	/// Bait has no equip event of its own, so changes here notify nobody.
	/// </summary>
	public string EquippedBait {
		get {
			return equippedBait;
		}
		protected set {
			equippedBait = value;
		}
	}

	/// <summary>
	/// Reports "#DRILL_1" whenever no drill is stored, so callers always get a drill key.
	/// </summary>
	public string EquippedDrill {
		get {
			if (string.IsNullOrEmpty (equippedDrill)) {
				return "#DRILL_1";
			} else {
				return equippedDrill;
			}
		}
		protected set {
			equippedDrill = value;

			if(onDrillEquipped != null) {
				onDrillEquipped (ItemManager.Instance.GetItem(equippedDrill));
			}
		}
	}

	public string EquippedHook {
		get {
			return equippedHook;
		}
		protected set {
			equippedHook = value;

			if(onHookEquipped != null) {
				onHookEquipped (ItemManager.Instance.GetItem(equippedHook));
			}
		}
	}
}
