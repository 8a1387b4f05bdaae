using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Primary data controller of a button representing an item in the pool. 
/// </summary>
public class ShopItemButton : EquipmentButton
{
    [SerializeField]
    GameObject ownedGraphics;       ///< Semi-transparent blue overlay
    [SerializeField]
    GameObject hilightGraphics;     ///< Hilight overlay
    [SerializeField]
    Text priceLabel;                ///< Text display for the price.
    [SerializeField]
    Text quantityLabel;             ///< Consumables item amount count.
    [SerializeField]
    GameObject priceContainer;      ///< $ icon and numeric price
    [SerializeField]
    GameObject quantityObject;      ///< Object parent to the quantityLabel.

    [SerializeField]
    Sprite ownedSprite;             //Sprite used for owned items
    [SerializeField]
    Sprite notOwnedSprite;          //Sprite used for items not owned

    int price;

    public int Price
    {
        get{ return price; }
        set
        {
            price = value;
            priceLabel.text = price.ToString();
        }
    }

    public virtual void OnEnable()
    {
        StartCoroutine(WaitForButtonInit());
    }

    IEnumerator WaitForButtonInit()
    {
        yield return null;
        EquipmentButton.OnItemSelect += ItemSelected;
    }

    //setting up the remove script in not in the coroutine so that both the subscription interval is shorter
    public virtual void OnDisable()
    {
        EquipmentButton.OnItemSelect -= ItemSelected;
    }

    void Start()
    {
        PlayerInventory pinventory = UserPlayerConfigure.Instance.UserInventory;
        if (pinventory.Contains(Key))
        {
            SetOwnedHilight(true);
        }
    }

    void ItemSelected(EquipmentButton btn)
    {
        SetCheckedImage(UserPlayerConfigure.Instance.UserInventory.IsEquipped(Key));
        UISoundEffects.Instance.PlayOneShot("store_equip", true);
    }

    /// <summary>
    /// Handles updating the consumable item's overlay graphics 
    /// and displays its stack size..
    /// </summary>
    public void ConsumableOwned()
    {
        Consumables = Consumables;
        ownedGraphics.SetActive(false);
        SetOwnedHilight(true);
        
    }

    /// <summary>
    /// Handles updating the item's overlay graphics 
    /// </summary>
    public void ItemOwned()
    {
        GetComponent<Button>().onClick.AddListener(delegate {
            EquipItem();
        });

        if (UserPlayerConfigure.Instance.UserInventory.IsEquipped(Key))
        {
            SetCheckedImage(true);
            if (OnItemSelect != null)
            {
                OnItemSelect(this);
            }
        }
        RemovePriceLabel();
        ownedGraphics.SetActive(false);
        SetOwnedHilight(true);
    }

    /// <summary>
    /// Toggles the state of the overlay graphics depending 
    /// if the button is represnting an owned or non-owned item,
    /// and whether or not it is the current item selected.
    /// </summary>
    public void SetOwnedHilight(bool owned)
    {
        if (owned)
        {
            GetComponent<Image>().sprite = ownedSprite;
        }
        else
        {
            GetComponent<Image>().sprite = notOwnedSprite;
        }
    }

    void EquipItem()
    {
        UserPlayerConfigure.Instance.UserInventory.EquipItem(Key);
        SetCheckedImage(true);
        if(OnItemSelect != null)
        {
            OnItemSelect(this);
        }
    }

    /// <summary>
    /// Determines where or not the button represents an consumable item
    /// and modifies graphics accordingly if so.
    /// </summary>
    public void IsConsumable(bool consumable)
    {
        quantityObject.SetActive(consumable);
        if (consumable)
        {
            quantityLabel.text = "x " + ShopEquipmentPanel.CONSUMABLE_STACK_SIZE.ToString();
            Destroy(checkImage);
        }
    }

    public override void SetCheckedImage(bool active)
    {
        if (Consumables > 0)
        {
            base.SetCheckedImage(false);
        }
        else
        {
            base.SetCheckedImage(active);
        }
    }

    /// <summary>
    /// Hides the price object.
    /// </summary>
    public void RemovePriceLabel()
    {
        priceContainer.SetActive(false);
    }

    public override void Init(string key, string spriteName, Canvas parentCanvas)
    {
        base.Init(key, spriteName, parentCanvas);
    }
}
