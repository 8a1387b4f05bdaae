/*
 * Shop screen that, each time it is activated, picks a random bait and sets it as the item reward
 * of the ad bonus button. On Start it opens the starting equipment panel, and OnExit saves data
 * before popping the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using NorvaDex;

public class ShopScene : GameScreen {

    public EquipmentPanel openAtStart;
    public AdBonusButton showAdButton;

	public override void OnActivate ()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
        List<ItemManager.Item> baits = ItemManager.Instance.GetItemList(ItemManager.BAIT);
        // The integer Random.Range excludes its upper bound, so the index is valid for any
        // non-empty list; an empty bait list makes this indexing throw.
        ItemManager.Item item = baits[Random.Range(0, baits.Count)];
        showAdButton.rewardType = AdManager.RewardType.Item;
        showAdButton.SetItemReward(ItemManager.BAIT, item.index, showAdButton.consumablesCount);
	}

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    public override void Start()
    {
        base.Start();
        
        if (openAtStart != null)
            openAtStart.Display(0);

    }

    public void AddMoney()
    {
    }

    public void OnExit()
    {
        DataManager.Instance.Save();
        ScreenManager.Instance.PopScene();
    }
}
