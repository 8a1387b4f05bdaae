using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

#if UNITY_IOS
using UnityEngine.iOS;
#endif

public static class AdManager {

	public enum RewardType {
		Item,
		Money,
		Luck,
		None
	}

	public const float forcedAdsInterval = 450f; // 7,5 min
	public const float optionalAdsIngameInterval = 300f; // 5 min

	public static float lastAdTime { get; private set; }
	public static float TimeSinceLastAd { get { return Time.time - lastAdTime; } }
	public static readonly float adsInterval = 360f;

	private static RewardType rewardType = RewardType.Item;
	private static float amount;
	private static string itemRewardID;

	public static bool ShouldShowExtraAd(bool optionalAd) {
		if (lastAdTime <= 0) {
			return AdAvailable(optionalAd);
		}
		return AdAvailable(optionalAd) && lastAdTime + adsInterval < Time.time;
	}

	public static bool AdAvailable(bool optionalAd) {
		bool available = Advertisement.IsReady();
		Analytics.CustomEvent("AdAvailable", new System.Collections.Generic.Dictionary<string, object> {
			{"optional", optionalAd.ToString() },
			{"Is Available", available.ToString() }
		});
		return available;
	}

	public static void ShowAd(string adAnalytic, bool canSkip) {
		lastAdTime = Time.time;

		PopupAd popup = NorvaDex.ScreenManager.Instance.PushPopup("PopupAd") as PopupAd;

		popup.canSkip = canSkip;
		popup.OnClose += ok => {
			adAnalytic += ok ? " watched" : " skipped";
			NorvaDex.Analytics.Event("Android ads", "Show AD", adAnalytic);
			if (ok) {
				GiveReward();
			}
		};
	}

	private static void GiveReward() {
		bool save = true;
		switch (rewardType) {
		case RewardType.Item:
			ItemManager.Item item = ItemManager.Instance.GetItem(itemRewardID);
			if (item == null) {
				return;
			}
			Debug.Log("Giving reward: " + item.id + " " + amount);
			if (ItemManager.IsConsumable(item.type)) {
				UserPlayerConfigure.Instance.UserInventory.AddConsumable(item.id, (int)amount);
			} else {
				UserPlayerConfigure.Instance.UserInventory.AddGear(item.id);
			}
			break;
		case RewardType.Money:
			Debug.Log("Giving reward: " + rewardType + " " + amount);
			UserPlayerConfigure.Instance.UserInventory.AddMoney((int)amount);
			break;
		case RewardType.Luck:
			Debug.Log("Giving reward: " + rewardType + " " + amount);
			Configure.Instance.luckTimer = amount;
			break;
		default:
			save = false;
			break;
		}
		if (save) {
			DataManager.Instance.Save();
		}
	}

	public static void SetReward(RewardType rewardType, int amount) {
		AdManager.rewardType = rewardType;
		AdManager.amount = amount;
	}

	public static void SetReward(RewardType rewardType, float amount) {
		AdManager.rewardType = rewardType;
		AdManager.amount = amount;
	}

	public static void SetReward(RewardType rewardType, string itemId, int amount) {
		AdManager.rewardType = rewardType;
		AdManager.amount = amount;
		AdManager.itemRewardID = itemId;
	}

	public static void SetNoReward() {
		AdManager.rewardType = RewardType.None;
	}
	
}
