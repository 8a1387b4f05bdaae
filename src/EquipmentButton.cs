/*
 * Shows one equipment item as a button. Init binds it to an item key, loads its picture, type and
 * owned consumable count, and wires the info button to a detail popup. While a level is loaded,
 * enabled buttons subscribe to the shared static OnItemSelect event, so Select on one button lets
 * every subscribed button update its check image.
 */
using System;
using NorvaDex;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using VRTK;

public class EquipmentButton : MonoBehaviour
{
	public delegate void ItemSelectEvent(EquipmentButton btn);

	public Text amountLabel;

	public GameObject checkImage;

	public Image checkMark;

	/// <summary>
	/// Static, so one invocation list serves all instances, with an IngameItemSelect entry from
	/// each button enabled while a level was loaded.
	/// </summary>
	public static ItemSelectEvent OnItemSelect;

	[SerializeField]
	protected Text itemNameLabel;

	public Image itemPicture;

	[SerializeField]
	protected Button infoLabel;

	protected string itemName;

	public int itemType;

	private int consumableAmount;

	public string ItemName
	{
		get
		{
			return itemName;
		}
		set
		{
			itemName = value;
			itemNameLabel.text = itemName;
		}
	}

	public string Key { get; protected set; }

	public int Consumables
	{
		get
		{
			return consumableAmount;
		}
		set
		{
			// Setting a count hides the check mark; a value of 3, for example, sets the label to
			// "3".
			consumableAmount = value;
			if (checkMark)
			{
				checkMark.enabled = false;
			}
			if (amountLabel)
			{
				amountLabel.text = string.Empty + consumableAmount;
			}
		}
	}

	public virtual void Init(string key, string spriteName, Canvas parentCanvas)
	{
		Key = key;
		if (!string.IsNullOrEmpty(spriteName))
		{
			itemPicture.sprite = EquipmentSprites.GetSprite(spriteName);
		}
		itemType = ItemManager.Instance.GetItemType(key);
		infoLabel.onClick.AddListener(delegate
		{
            PopupScreen popupScreen = ScreenManager.Instance.PushPopup("PopUpItemInfo", string.Empty, string.Empty, string.Empty);
			popupScreen.GetComponent<ShopItemDetailWindow>().DisplayItem(this);

            if (Configure.Instance.VR && parentCanvas) {
                parentCanvas.SetVRPopupAsDialog(popupScreen);

                // In VR the raycaster is turned off while the popup is open, so the buttons behind
                // it cannot be clicked, and the popup's close callback turns it back on.
                VRTK_UIGraphicRaycaster caster = parentCanvas.GetComponent<VRTK.VRTK_UIGraphicRaycaster>();
                if (caster) {
                    caster.enabled = false;
                    popupScreen.OnClose += delegate(bool ok) {
                        caster.enabled = true;
                    };
                }
            }
		});
		PlayerInventory userInventory = UserPlayerConfigure.Instance.UserInventory;
		if (ItemManager.IsConsumable(itemType))
		{
			if (userInventory.Consumables.ContainsKey(Key))
			{
				Consumables = userInventory.Consumables[Key];
			}
			else
			{
				amountLabel.text = string.Empty;
			}
		}
		else if (amountLabel != null)
		{
			amountLabel.text = string.Empty;
		}
		Translate.Children(base.gameObject);
	}

	protected void IngameItemSelect(EquipmentButton btn)
	{
		// The selected button checks itself. Another button unchecks if it has the same item type,
		// or if its own type is a jig.
		if (btn != this)
		{
			if (btn.itemType == itemType)
			{
				SetCheckedImage(false);
			}
			else if (ItemManager.IsJig(itemType))
			{
				SetCheckedImage(false);
			}
		}
		else
		{
			SetCheckedImage(true);
		}
	}

	public virtual void SetCheckedImage(bool active)
	{
		if (checkImage != null)
		{
			checkImage.SetActive(active);
		}
	}

	public virtual void OnEnable()
	{
		if (Configure.Instance.CurrentLevel != null)
		{
			EquipmentButton.OnItemSelect = (ItemSelectEvent)Delegate.Combine(EquipmentButton.OnItemSelect, new ItemSelectEvent(IngameItemSelect));
		}
	}

	public virtual void OnDisable()
	{
		if (Configure.Instance.CurrentLevel != null)
		{
			// Delegate.Remove matches by target and method, so this new delegate removes the entry
			// added in OnEnable.
			EquipmentButton.OnItemSelect = (ItemSelectEvent)Delegate.Remove(EquipmentButton.OnItemSelect, new ItemSelectEvent(IngameItemSelect));
		}
	}

	public void Select()
	{
		if (OnItemSelect != null)
		{
			OnItemSelect(this);
		}
	}

	private void DisableButton()
	{
		if (base.gameObject != null)
		{
			base.gameObject.SetActive(false);
		}
	}
}
