/*
 * Keeps a slot button's icon in step with the item equipped in that slot. Awake reads the equipped
 * item ID for the chosen slot type and shows its sprite. It then subscribes OnItemEquip to the
 * inventory's equip event, and for bait also to the bait-used event, so later changes redraw the
 * icon. OnItemEquip drops any item whose type doesn't belong to this slot. OnDestroy removes both
 * handlers, even for slots that never added the bait one.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonIconChanger : MonoBehaviour {
    public EquipmentPanel.EquipmentType itemType;
    public Image icon;

    // Use this for initialization
    protected virtual void Awake () {
        string itemID = string.Empty;
        switch (itemType) {
            case EquipmentPanel.EquipmentType.Drill:
                itemID = UserPlayerConfigure.Instance.UserInventory.EquippedDrill;
                break;
            case EquipmentPanel.EquipmentType.Rod:
                itemID = UserPlayerConfigure.Instance.UserInventory.EquippedRod;
                break;
            case EquipmentPanel.EquipmentType.Jig:
                itemID = UserPlayerConfigure.Instance.UserInventory.EquippedJig;
                break;
            case EquipmentPanel.EquipmentType.Bait:
                itemID = UserPlayerConfigure.Instance.UserInventory.EquippedBait;
                // Only the bait slot also listens for bait being used, so its icon refreshes when
                // the equipped bait changes that way too.
                UserPlayerConfigure.Instance.UserInventory.onBaitUsed += OnItemEquip;
                break;
            case EquipmentPanel.EquipmentType.Lure:
                itemID = UserPlayerConfigure.Instance.UserInventory.EquippedLure;
                break;
            case EquipmentPanel.EquipmentType.Hook:
                itemID = UserPlayerConfigure.Instance.UserInventory.EquippedHook;
                break;
        }

        // An empty ID means nothing is equipped in this slot, so the icon keeps whatever sprite it
        // already has.
        if (!string.IsNullOrEmpty(itemID)) {
            this.OnItemEquip(ItemManager.Instance.GetItem(itemID));
        }

        UserPlayerConfigure.Instance.UserInventory.onItemEquipped += OnItemEquip;
	}

    protected virtual void OnDestroy() {
        UserPlayerConfigure.Instance.UserInventory.onItemEquipped -= OnItemEquip;
        UserPlayerConfigure.Instance.UserInventory.onBaitUsed -= OnItemEquip;
    }

    protected virtual void OnItemEquip(ItemManager.Item item) {

        if (item == null) {
            return;
        }

        string tempItemID = item.id;
        if (string.IsNullOrEmpty(tempItemID)) {
            return;
        }

        // Stays -1 for a jig item whose type is none of the five jig kinds, so such items fail the
        // check below.
        int itemType = -1;
        switch (this.itemType) {
            case EquipmentPanel.EquipmentType.Drill:
                itemType = ItemManager.DRILL;
                break;
            case EquipmentPanel.EquipmentType.Bait:
                itemType = ItemManager.BAIT;
                break;
            case EquipmentPanel.EquipmentType.Hook:
                itemType = ItemManager.HOOK;
                break;
            case EquipmentPanel.EquipmentType.Rod:
                itemType = ItemManager.ROD;
                break;
            case EquipmentPanel.EquipmentType.Lure:
                itemType = ItemManager.LURE;
                break;
            case EquipmentPanel.EquipmentType.Jig:
                // A jig slot takes any of the five jig kinds by copying the item's own type, so
                // the comparison below passes for each of them.
                switch (item.type) {
                    case ItemManager.JIG_MORMUSHKA:
                    case ItemManager.JIG_BALANCE:
                    case ItemManager.JIG_VERTICAL:
                    case ItemManager.JIG_SPOON:
                    case ItemManager.JIG_SPINNER:
                        itemType = item.type;
                        break;
                }
                break;
        }
        // Equip events fire for every slot, so a rod equipped while this is the hook button is
        // ignored here.
        if (item.type != itemType) {
            return;
        }

        // The sprite is found by name; an unknown name logs a message and sets a null sprite.
        icon.sprite=(EquipmentSprites.GetSprite(item.sprite));
    }
}
