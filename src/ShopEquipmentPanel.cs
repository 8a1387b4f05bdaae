/*
 * Fills a shop panel with item buttons, grouped under subcategory labels chosen by the panel's
 * equipment type, and handles buying. WaitForInit runs only while the panel is dirty: it waits for
 * the end of the frame, wires the click blocker and fetches each item group, and Clear rebuilds
 * the panel through Initialize. The click action of each button depends on the item. Owned gear
 * equips, unowned gear opens a buy confirmation, and consumables always open a purchase popup.
 * BuyGear and BuyConsumable check the player's money again, add the item to the inventory, take
 * the price and update the button in place.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using NorvaDex;

/// <summary>
/// Handles the initialization of the items in the Shop panel.
/// </summary>
public class ShopEquipmentPanel : EquipmentPanel 
{
    /// <summary>
    /// The number of units added by one consumable purchase, and the quantity shown on consumable
    /// buttons.
    /// </summary>
    public const int CONSUMABLE_STACK_SIZE = 10;

    protected override IEnumerator WaitForInit()
    {
        // The dirty flag is cleared before the yield, so a second call in the same frame stops
        // here.
        if (!isDirty) yield break;
        isDirty = false;
        yield return new WaitForEndOfFrame();
        if (clickBlocker != null)
        {
            // Removing the listener before adding it keeps a single listener when this method runs
            // more than once.
            clickBlocker.onClick.RemoveListener(OnClickBlockerClicked);
            clickBlocker.onClick.AddListener(OnClickBlockerClicked);
            clickBlocker.gameObject.SetActive(false);
        }
        // Bait and Lure share one listing, and so do Drill, Rod and Equipment.
        switch (myType)
        {
            case EquipmentType.Jig:
                SetTitleText("#GEAR_JIG");
                FetchItemGroup(ItemManager.JIG_MORMUSHKA);
                FetchItemGroup(ItemManager.JIG_BALANCE);
                FetchItemGroup(ItemManager.JIG_VERTICAL);
                FetchItemGroup(ItemManager.JIG_SPOON);
                FetchItemGroup(ItemManager.JIG_SPINNER);
                break;
            case EquipmentType.Bait:
            case EquipmentType.Lure:
                SetTitleText("#GEAR_BAIT");
                FetchItemGroup(ItemManager.BAIT);
                FetchItemGroup(ItemManager.LURE);
                FetchItemGroup(ItemManager.HOOK);
                break;
            case EquipmentType.Drill:
            case EquipmentType.Rod:
            case EquipmentType.Equipment:
                SetTitleText("#GEAR_EQUIPMENT");
                FetchItemGroup(ItemManager.DRILL);
                FetchItemGroup(ItemManager.ROD);
                break;
        }

        UserPlayerConfigure.Instance.UserInventory.onConsumableGain += SetDirty;
    }

    private void OnClickBlockerClicked()
    {
        CloseWindow();
    }
    /// <summary>
    /// Clear and populate the rows of items from the ItemManager.
    /// Typically due to number of items in a group is updated.
    /// </summary>
    protected override void Clear()
    {
        base.Clear();
        Initialize();
    }

    void OnDestroy()
    {
        UserPlayerConfigure.Instance.UserInventory.onItemGain -= SetDirty;
        UserPlayerConfigure.Instance.UserInventory.onConsumableGain -= SetDirty;
    }

    /// <summary>
    /// Replaces the base Start without calling it, resetting the transition, display and
    /// double-click state.
    /// </summary>
    protected override void Start()
    {
        panelInTransition = false;
        PanelDisplaying = false;
        doubleClickTime = 0.0f;
    }

    protected void FetchItemGroup(int groupType)
    {
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        ItemManager itemManager = ItemManager.Instance;

        List<ItemManager.Item> items = itemManager.GetItemList(groupType);
        
        // A group with no items gets no label, so empty subcategories never appear.
        if (items == null || items.Count == 0)
        {
            return;
        }
        GameObject label = GameObject.Instantiate(subcategoryPrefab);
        SubcategoryPanel subScript = label.GetComponent<SubcategoryPanel>();
        subScript.text.text = ItemManager.GetItemGroupName(groupType);
        
        for (int i = 0; i < items.Count; ++i)
        {
            ItemManager.Item item = items[i];
            GameObject btnPrefab = GameObject.Instantiate(buttonPrefab);
            // The EquipmentButton on buttonPrefab must be a ShopItemButton, or this cast throws.
            ShopItemButton btnScript = (ShopItemButton)btnPrefab.GetComponent<EquipmentButton>();

            InitButton(btnScript, item.id, item.sprite);

            bool isConsumable = ItemManager.IsConsumable(item.type);
            
            // With worldPositionStays set to false, the prefab keeps its local layout under the
            // content holder; its scale is then set to one.
            btnPrefab.transform.SetParent(subScript.contentHolder.transform, false);
            btnPrefab.transform.localScale = Vector3.one;

            if (isConsumable)
            {
                if (inventory.Contains(item.id))
                {
                    btnScript.ConsumableOwned();
                }
                btnScript.IsConsumable(true);
            }

            if (!isConsumable && inventory.Contains(item.id))
            {
                // Type and index are copied into locals that the click listeners below capture.
                int ittype = item.type;
                int itindex = item.index;
                btnScript.ItemOwned();
                btnPrefab.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnGearEquip(ittype, itindex, btnScript, null);
                });
                // Inside a loaded level, a second listener also equips the drill on the local
                // player.
                if (ittype == ItemManager.DRILL && !string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
                {
                    btnPrefab.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Configure.Instance.CurrentLevel.LocalPlayer.drill.EquipDrill(itindex);
                    });
                }
            }
            else
            {
                int ittype = item.type;
                int itindex = item.index;
                // Consumables open the purchase popup whether or not they are owned, so each click
                // can buy another stack.
                if(isConsumable){
                    btnPrefab.GetComponent<Button>().onClick.AddListener(delegate {
                        OnConsumableSelected(itindex, btnScript);
                    });
                } else{
                    btnPrefab.GetComponent<Button>().onClick.AddListener(delegate {
                        OnGearSelected(ittype, itindex, btnScript);
                    });
                }
            }
        }

        // The label is attached to the panel content only after all of its buttons have been
        // added.
        label.transform.SetParent(content.transform, false);
        label.transform.localScale = Vector3.one;
    }

    protected override void InitButton(EquipmentButton btn, string key, string spriteName)
    {
        base.InitButton(btn, key, spriteName);
        ((ShopItemButton)btn).Price = GearData.GetItem(key).price;
    }

    /// <summary>
    /// Open shop window for purchasing an item/gear.
    /// </summary>
    /// <param name="type">The type of item.</param>
    /// <param name="index">The numeric value associated with the item.</param>
    protected void OnGearSelected(int type, int index, EquipmentButton btn)
    {
        // Money is checked here before the popup opens, and again in BuyGear after confirmation.
        if (UserPlayerConfigure.Instance.UserInventory.Money >= ((ShopItemButton)btn).Price)
        {
            var popup = ScreenManager.Instance.PushPopup("PopupBuy", "#POPUP_TITLE_BUY_CONFIRM", "#POPUP_BUY_CONFIRM", string.Empty);
            popup.GetComponent<ShopItemDetailWindow>().DisplayItem(btn);
            popup.GetComponent<ShopItemDetailWindow>().Price = ((ShopItemButton)btn).Price;
            popup.OnClose += delegate (bool ok)
            {
                if (ok)
                {
                    BuyGear(type, index, btn);
                }
            };
        }
        else {
			ScreenManager.Instance.PushPopup("PopupNotEnoughMoney", "#POPUP_TITLE_INSUFFICUENT_FUNDS", "#INSUFFICIENT_FUNDS", string.Empty);
        }
    }
    protected void OnConsumableSelected(int index, EquipmentButton btn)
    {
        if (UserPlayerConfigure.Instance.UserInventory.Money >= ((ShopItemButton)btn).Price)
        {
            var popup = ScreenManager.Instance.PushPopup("PopupBuy", "#POPUP_TITLE_BUY_CONFIRM", "#POPUP_BUY_CONFIRM", string.Empty);
            popup.GetComponent<ShopItemDetailWindow>().DisplayItem(btn);
            popup.GetComponent<ShopItemDetailWindow>().Price = ((ShopItemButton)btn).Price;
            popup.OnClose += delegate (bool ok)
            {
                if (ok)
                {
                    // The type passed on comes from the button's itemType, not from a value
                    // captured when the listener was made.
                    BuyConsumable(btn.itemType, index, btn);
                }
            };
        }
        else {
            ScreenManager.Instance.PushPopup("PopupNotEnoughMoney", "#POPUP_TITLE_INSUFFICUENT_FUNDS", "#INSUFFICIENT_FUNDS", string.Empty);
        }
    }

    public void BuyGear(int type, int index, EquipmentButton btn)
    {
        string key = ItemManager.Instance.GetItemID(type, index);
        GearData.StoreItem item = GearData.GetItem(key);
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        if (item.price <= inventory.Money)
        {
            // All old listeners, including this buy action, are removed before ItemOwned adds the
            // equip listener, so owned gear no longer opens the buy popup.
            btn.GetComponent<Button>().onClick.RemoveAllListeners();
            inventory.AddGear(key);
            ((ShopItemButton)btn).ItemOwned();
            inventory.RemoveMoney(item.price);
            // As in FetchItemGroup, inside a loaded level the new drill also gets a listener that
            // equips it on the local player.
            if (type == ItemManager.DRILL && !string.IsNullOrEmpty(Configure.Instance.ActiveLevel))
            {
                btn.GetComponent<Button>().onClick.AddListener(delegate {
                    Configure.Instance.CurrentLevel.LocalPlayer.drill.EquipDrill(index);
                });
            }
            UISoundEffects.Instance.PlayOneShot("store_buy", true);
        }
    }
    
    public void BuyConsumable(int type, int index, EquipmentButton btn)
    {
        string key = ItemManager.Instance.GetItemID(type, index);
        GearData.StoreItem item = GearData.GetItem(key);
        PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
        
        if (item.price <= inventory.Money)
        {
            // Each purchase adds CONSUMABLE_STACK_SIZE units for one price. For example, two
            // purchases give 20 units for twice the price, and the button's count rises by the
            // same amount.
            inventory.AddConsumable(key, CONSUMABLE_STACK_SIZE);
            inventory.RemoveMoney(item.price);
            ((ShopItemButton)btn).Consumables += CONSUMABLE_STACK_SIZE;
			((ShopItemButton)btn).ConsumableOwned();

            UISoundEffects.Instance.PlayOneShot("store_buy", true);
		}
    }
}
