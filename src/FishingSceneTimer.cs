/*
 * Shows a fading progress timer. ShowTimer sets the label, optional icon and an empty fill, then
 * restarts Display, which waits 0.25 s, fades the canvas group in over fadeTime, fills the bar
 * over the given time, waits 0.5 s and starts Hide to fade out. Calls are dropped while the static
 * instance set in Awake is missing or inactive. myState records the current phase so that OnEnable
 * can restart an interrupted fill or fade, since disabling the object stops its coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using NorvaDex;
using System.Collections;

public class FishingSceneTimer:MonoBehaviour
{
	public Text text;
	public Image fillImage;
	public Image iconImage;
	public float fadeTime;
	public CanvasGroup canvasGroup;
	private static FishingSceneTimer instance;
	private float time;
	private State myState=State.Hidden;
	private WaitForSeconds timerWait=new WaitForSeconds(0.25f);
	private void Awake()
	{
		instance=this;
		canvasGroup.alpha=0f;
	}
	private void Start()
	{
		if(Configure.Instance.VR)
		{
			transform.parent.gameObject.AddComponent<DisableCanvasInteraction>();
		}
	}
	private void OnEnable()
	{
		if(myState==State.MidDisplay)
		{
			// Display resets neither alpha nor fill, so it resumes from where it was cut off.
			StartCoroutine(Display(time));
		}
		else if(myState==State.MidHide)
		{
			StartCoroutine(Hide());
		}
	}
	public static void ShowTimer(string text,float time,Sprite icon=null)
	{
		if((instance==null) || !instance.gameObject.activeInHierarchy)
		{
			return;
		}
		if(icon!=null)
		{
			instance.iconImage.sprite=icon;
		}
		instance.text.text=text;
		instance.fillImage.fillAmount=0f;
		instance.StopAllCoroutines();
		instance.StartCoroutine(instance.Display(time));
	}
	private IEnumerator Display(float time)
	{
		myState=State.MidDisplay;
		this.time=time;
		yield return timerWait;
		while(canvasGroup.alpha<1f)
		{
			canvasGroup.alpha+=Time.deltaTime/fadeTime;
			yield return null;
		}
		canvasGroup.alpha=1f;
		while(fillImage.fillAmount<1f)
		{
			fillImage.fillAmount+=Time.deltaTime/time;
			yield return null;
		}
		fillImage.fillAmount=1f;
		yield return timerWait;
		yield return timerWait;
		StartCoroutine(Hide());
	}
	private IEnumerator Hide()
	{
		myState=State.MidHide;
		while(canvasGroup.alpha>0f)
		{
			canvasGroup.alpha-=Time.deltaTime/fadeTime;
			yield return null;
		}
		canvasGroup.alpha=0f;
		myState=State.Hidden;
	}
	enum State {MidDisplay,MidHide,Hidden}
}
