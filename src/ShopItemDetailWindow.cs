using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;

/// <summary>
/// This is the detail window that opens for a selected item.
/// It communicates which fish are better suited for the given item.
/// </summary>
public class ShopItemDetailWindow : PopupWithOkSubmit 
{
    [SerializeField]
    Image itemImage;                //Large image version of the item sprite
    [SerializeField]
    CanvasGroup canvasGroup;

    [SerializeField]
    Text priceLabel;                ///< Shows the price of the selected item.

    int price;

    int amount;

    public int Price
    {
        get{ return price; }
        set { 
            price = value;
            if (priceLabel)
            {
                priceLabel.gameObject.SetActive(true);
                priceLabel.text = price.ToString();
            }
        }
    }

    public int Amount
    {
        get{ return amount; }
        set{
            amount = value;
            title.text += " x" + value;
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();
        if (priceLabel)
        {
            if (price > 0)
            {
                priceLabel.text = price.ToString();
            }
            else
            {
                priceLabel.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// Displays the selected items details.
    /// Mainly the name in the title field and the subsequent fish
    /// that best approach the item.
    /// </summary>
    public void DisplayItem (EquipmentButton btn) 
	{
        GearData.StoreItem item = GearData.GetItem(btn.Key);
        title.text = btn.ItemName;
        itemImage.sprite = btn.itemPicture.sprite;
        string text = string.Empty;
        if (item.features == null || item.features.Length < 10)
        {
            if (item.features != null && item.features.Length > 0)
            {
                for (int i = 0; i < item.features.Length; i++)
                {
                    text += "\n- " + item.features[i];
                }
            }
        }
        else
        {
            int bestFor = item.index <= 10 ? 3 : 1;
            int goodFor = item.index <= 10 ? 3 : 4;
            text = GenerateJigDetails(item.features, bestFor, goodFor);
        }
        text = Translate.String("#INFORMATION") + "\n" + text;

        content.text = text;

        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// Returns a string of details pertaining to the best fish to use a particular jig.
    /// </summary>
    /// <param name="orderedFishArray">Ordered fish array.</param>
    /// <param name="bestForCount">The number to display in the "Best For:" section.</param>
    /// <param name="goodForCount">The number to display in the "Ok For:" section.</param>
    string GenerateJigDetails(string[] orderedFishArray, int bestForCount, int goodForCount)
    {
        string bestFish =  "\n" + Translate.String("#BEST_FOR") + "\n";

        for (int i = 0; i < orderedFishArray.Length; ++i)
        {
            if (i == bestForCount)
            {
                bestFish += "\n\n" + Translate.String("#OK_FOR") + "\n";
            }
            else if (i >= bestForCount + goodForCount)
            {
                break;
            }
            else if (i != 0)
            {
                bestFish += ", ";
            }

            bestFish = bestFish + FishStats.fishNames[int.Parse(orderedFishArray[i])];
        }

        return bestFish;
    }

    public void HideWindow(float time = 0.2f)
    {
        StartCoroutine(FadeToValue(0.0f, time));
    }

    IEnumerator FadeToValue(float value, float time = 0.2f)
    {
        if (time > 0.0f)
        {
            float sign = Mathf.Sign(value - canvasGroup.alpha);
            while (sign * (value - canvasGroup.alpha) > 0.0f)
            {
                canvasGroup.alpha += sign * (Time.deltaTime / time);
                yield return null;
            }
        }
        canvasGroup.alpha = value;
        if (value == 0.0f){
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            OnBackButton();
        }
    }
}
