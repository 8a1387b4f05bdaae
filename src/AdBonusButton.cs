/*
 * A rewarded-ad button. When enabled, it snaps to its hidden state and polls every 5 seconds until
 * an extra ad is allowed, or until limits are off, and then shows itself. It only appears if an ad
 * is actually available. Pressing it records the reward chosen by rewardType, plays the ad under a
 * placement named after the scene, and hides again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class AdBonusButton : MonoBehaviour {

	[SerializeField] Button button = null;
	[SerializeField] Animator animator = null;

	/// <summary>
	/// Picks which of the fields below is used: itemRewardID with consumablesCount, moneyAmount, or
	/// LuckTime.
	/// </summary>
	public AdManager.RewardType rewardType;
	public string itemRewardID;
	public int moneyAmount = 100;
	public int consumablesCount = 5;
	public float LuckTime = 180;
	public Text text;
	public bool limitAdWatching = true;
	
	public bool visible {get; private set;}

	/// <summary>
	/// The running poll, if any. It is kept so OnEnable and Show can stop it and avoid a second
	/// poll.
	/// </summary>
	Coroutine showMeCoroutine = null;

	void Awake()
	{
		if(!animator)
		{
			animator = GetComponent<Animator> ();
		}
	}

	public void OnEnable()
	{
		if(showMeCoroutine != null)
		{
			StopCoroutine(showMeCoroutine);
		}
		// A normalized time of 1 jumps to the end of the Hide animation, so the button starts
		// hidden without playing the animation.
		Hide(1.0f);
		if(!visible)
		{
			showMeCoroutine = StartCoroutine(WaitForShowAd());
		}
	}

	IEnumerator WaitForShowAd()
	{
		WaitForSeconds wait = new WaitForSeconds(5);
		// The first check happens only after a full 5-second wait, and polling stops once the
		// object becomes inactive.
		while (gameObject.activeInHierarchy)
		{
			yield return wait;
			if(AdManager.ShouldShowExtraAd(true) || limitAdWatching == false)
			{
				Show(string.Empty);
				if(visible)
				{
					break;
				}
			}
		}
		showMeCoroutine = null;
	}

	public void Show(string message = "", float hideAfterTime = -1)
	{
        // Without an available ad, nothing changes: the visibility, animation and interactable
        // state all stay as they were.
        if (AdManager.AdAvailable(true))
        {
            if (!string.IsNullOrEmpty(message) && text)
            {
                // The message goes through Translate, so it may be a "#" key or literal text.
                text.text = NorvaDex.Translate.String(message);
            }
            if (showMeCoroutine != null)
            {
                StopCoroutine(showMeCoroutine);
                showMeCoroutine = null;
            }
            visible = true;

            if (showMeCoroutine != null)
            {
                StopCoroutine(showMeCoroutine);
            }
            showMeCoroutine = null;
            animator.Play("Show");
            button.interactable = true;

            // Auto-hide runs only for positive times. Its coroutine is not stored, so later Show
            // or Hide calls do not cancel it.
            if (hideAfterTime > 0)
            {
                StartCoroutine(HideAfterTime(hideAfterTime));
            }
        }
	}
	
	IEnumerator HideAfterTime(float time)
	{
		// Counts down with frame time. A 3-second wait at 60 fps takes about 181 frames, because
		// the loop runs until time drops below zero.
		while(time >= 0)
		{
			time -= Time.deltaTime;
			yield return null;
		}
		// Skips the Hide animation if something else has already hidden the button.
		if(visible)
		{
			Hide();
		}
	}
	
	public void Hide(float normalizedTime = 0)
	{
		visible = false;
		animator.Play("Hide", 0, normalizedTime);
		button.interactable = false;
	}
	
	public void PlayAd()
	{
		switch (rewardType)
		{
		case AdManager.RewardType.Item:
			AdManager.SetReward(rewardType, itemRewardID, consumablesCount);
			break;
		case AdManager.RewardType.Money:
			AdManager.SetReward(rewardType, moneyAmount);
			break;
		case AdManager.RewardType.Luck:
			AdManager.SetReward(rewardType, LuckTime);
			break;
		// For any other reward type no reward is set, but the ad is still shown.
		default:
			break;
		}

		string placement = Application.loadedLevelName;
		// Every scene whose name starts with "Level" reports the single placement "ingame", so the
		// ad name is "Optional ingame".
		if(placement.StartsWith("Level"))
		{
			placement = "ingame";
		}

		AdManager.ShowAd("Optional "  + placement, false);
		Hide(1);
	}
	
	public void SetItemReward(int itemType, int itemIndex, int count = 1)
	{
		// Resolves the item ID through ItemManager and stores it. consumablesCount is not changed
		// here.
		SetItemReward(ItemManager.Instance.GetItemID(itemType, itemIndex));
	}
	
	public void SetItemReward(string itemID)
	{
		itemRewardID = itemID;
	}

	/// <summary>
	/// Unity calls this in the editor when the component is added or reset. It fills only the
	/// references that are still empty, and looks for the button only when the object has children.
	/// </summary>
	void Reset()
	{
		if(transform.childCount > 0 && (button == null))
		{
			button = GetComponentInChildren<Button>();
		}

		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}
	}
}
