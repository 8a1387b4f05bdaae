/*
 * Keeps an icon showing the equipped drill's sprite, updating it from the inventory's drill-equip
 * event and once at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DrillsIconChanger : MonoBehaviour {
    public Image icon;

    private void Start()
    {
        UserPlayerConfigure.Instance.UserInventory.onDrillEquipped += ChangeDrillIcon;
        ChangeDrillIcon(ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedDrill));
    }

    private void OnDestroy()
    {
        UserPlayerConfigure.Instance.UserInventory.onDrillEquipped -= ChangeDrillIcon;
    }

    void ChangeDrillIcon(ItemManager.Item item)
    {
        // Items of any other type leave the current sprite in place.
        if (item.type != ItemManager.DRILL)
        {
            return;
        }

        icon.sprite = EquipmentSprites.GetSprite(item.sprite);
    }


}
