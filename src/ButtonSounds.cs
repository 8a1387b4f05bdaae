/*
 * Plays UI sounds for a button through UISoundEffects: a click sound added as an onClick listener,
 * and a hover sound played on request.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSounds : MonoBehaviour
{
	[UnityEngine.SerializeField]
	private string sound;
	[UnityEngine.SerializeField]
	private bool playOnClick = true;

	[Space]

	[SerializeField]
	private string hoverSound;
	[SerializeField]
	private bool playOnHover = false;

	private Button btn;

	private void Start()
	{
		if (playOnClick == true)
		{
			StartCoroutine(WaitForInit());
		}
	}

	IEnumerator WaitForInit()
	{
		btn = GetComponent<Button>();

		if (!btn)
			yield break;

		yield return null;

		if (string.IsNullOrEmpty(sound))
		{
			sound = "general_menu_1";
		}

		btn.onClick.AddListener(() => { PlaySound(sound); });
	}

	/// <summary>
	/// An empty clip uses the serialized sound, or general_menu_1 when that is empty too, so a call
	/// with no argument always has a clip name to play.
	/// </summary>
	public void PlaySound(string clip = "")
	{
		if (string.IsNullOrEmpty(clip))
		{
			if (string.IsNullOrEmpty(sound))
			{
				clip = "general_menu_1";
			}
			else
			{
				clip = sound;
			}
		}

		if (!string.IsNullOrEmpty(clip))
		UISoundEffects.Instance.PlayOneShot(clip);
	}

	public void PlayHoverSound(string clip = "")
	{
		if (string.IsNullOrEmpty(clip))
		{
			clip = "menu_rollover";
		}

		// btn is only set when playOnClick started WaitForInit; otherwise this check is skipped
		// and the hover sound always plays.
		if (btn && !btn.interactable)
		{
			return;
		}

		UISoundEffects.Instance.PlayOneShot(clip, false);
	}

	void PlayHoverSound(BaseEventData data)
	{
		PlayHoverSound(hoverSound);
	}
}
