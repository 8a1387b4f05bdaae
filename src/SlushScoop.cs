/*
 * A clickable ice scoop that clears slush from the hole. A click or the "slushscoop" hotkey fires
 * the Animator's "Start" trigger. RemoveAnimation removes 0.2 of slush and feeds the new
 * percentage back to the Animator. While the scoop is enabled, a coroutine checks the slush every
 * 0.5 s and may show a scoop hint through the shared Game.ActiveTutorial slot, and the static
 * TutorialVisible flag lets other tutorials give way. In VR the scoop becomes a throwable physics
 * object, and it is put back if it is thrown far and not picked up.
 */
using UnityEngine;
using System.Collections;

public class SlushScoop : MonoBehaviour, Clickable, ITutorial
{
	public string audioClip;
	public Slush slush;
	Animator animator;
	AudioSource audioSource;
    [SerializeField]
    private Animator scoopTutorialAnimator;
    private string hotkeyAction = "slushscoop";
    PlayerFishingLogic player;
    WaitForSeconds wait = new WaitForSeconds(0.5f);
    bool tutorial;
    Coroutine tutorialRoutine;
    /// <summary>
    /// Static, so one flag is shared by every scoop and read by RodTutorial.
    /// </summary>
    public static bool TutorialVisible { get; private set; }
    void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		animator = GetComponent<Animator>();
		KeyBindings.ActionKey key = KeyBindings.Instance.GetKey(hotkeyAction);
		// Subscribed in Awake and removed in OnDestroy, so it stays active while the object is
		// disabled. OnHotkey checks activeInHierarchy for that reason.
		key.onTriggered += OnHotkey;
        scoopTutorialAnimator.gameObject.SetActive(true);
        NorvaDex.Translate.Children(scoopTutorialAnimator.gameObject);
        // Exact type checks mean only plain sphere and capsule colliders get their radius doubled,
        // which enlarges the click area.
        foreach (Collider col in gameObject.GetComponents<Collider>())
        {
            if (col.GetType() == typeof(SphereCollider))
            {
                SphereCollider sc = (SphereCollider)col;
                sc.radius *= 2;
            }
            else if (col.GetType() == typeof(CapsuleCollider))
            {
                CapsuleCollider cc = (CapsuleCollider)col;
                cc.radius *= 2;
            }
        }
    }
    void Start()
    {
        // Cached for ShowTutorial, which refuses to show the hint during a fish fight.
        player = Configure.Instance.CurrentLevel.LocalPlayer.FishingLogic;
    }
    public void OnHotkey()
	{
		if (gameObject.activeInHierarchy && !Configure.Instance.VR) 
		{
			animator.SetTrigger("Start");
            TutorialRefresh();
        }
	}
	void OnEnable()
	{
        bool inHut = Configure.Instance.CurrentLevel.LocalPlayer.IsInHut;
        if (Configure.Instance.VR)
        {
            if (GetComponent<HighlightTooltip>())
            {
                GetComponent<HighlightTooltip>().enabled =false;
            }
            GetComponent<Rigidbody>().isKinematic = false;
            if (GetComponent<ThrowableObject>())
            {
                GetComponent<ThrowableObject>().onThrowed += CheckPositionReset;
            }
        }

        animator.SetBool("InHut", inHut);
        tutorial = true;
        // A new check coroutine starts on each enable, and OnDisable stops it.
        tutorialRoutine = StartCoroutine(SlushTutorial());
        scoopTutorialAnimator.gameObject.SetActive(!Configure.Instance.VR);
        TutorialVisible = false;
        scoopTutorialAnimator.Play("Hide", 0, 1);
    }
	void OnDisable()
	{
        scoopTutorialAnimator.Play("Hide", 0, 1);
        tutorial = false;
        TutorialVisible = false;
        if (tutorialRoutine != null)
            StopCoroutine(tutorialRoutine);
        tutorialRoutine = null;
        // Releases the shared tutorial slot if this scoop holds it.
        HideTutorial(1);
        if (Configure.Instance.VR)
        {
            if (GetComponent<ThrowableObject>())
            {
                GetComponent<ThrowableObject>().onThrowed -= CheckPositionReset;
            }
        }
    }
    void CheckPositionReset()
    {
        StartCoroutine(PositionReset());
    }
    IEnumerator PositionReset()
    {
       
        WaitForSeconds wait = new WaitForSeconds(5);
        ThrowableObject throwable = GetComponent<ThrowableObject>();
        // Checks every 5 s while the scoop is not held. Once it is more than 100 units from its
        // start, the scoop waits another 5 s, resets if still not grabbed, and ends. Picking it up
        // ends the loop.
        while (!throwable.grabbed)
        {
            yield return wait;
            if (Vector3.Distance(transform.position, throwable.startPos) > 100)
            {
                yield return wait;
                if (!throwable.grabbed)
                {
                    throwable.ResetPosition();
                }
                yield break;
            }
           
        }
      
    }
    IEnumerator SlushTutorial()
    {
        // The threshold is 0.75 at first, or 1.1 once the hint has been acted on. Since
        // SlushPercent never exceeds 1, a threshold of 1.1 can be met only through the timer
        // below.
        float slushLimit = PlayerPrefs.GetInt("SlushScoopTutorial") == 1 ? 1.1f : 0.75f;
        float showTimer = 0;
        while (tutorial)
        {
            yield return wait;          
            if (TutorialVisible)
            {               
            }
            else if (slush.SlushPercent > slushLimit)
            {
                if (!Configure.Instance.VR)
                    gameObject.layer = LayerMask.NameToLayer("Outline");
                showTimer = 0;
                // After the hint shows, the threshold goes back to 1.1, so this branch cannot fire
                // again until the timer lowers it.
                slushLimit = 1.1f;
                ShowTutorial();          
            }
            else
            {
                // Each 0.5 s tick at 95% or more adds 1. After 5 such ticks, which need not be in
                // a row, the threshold drops to 0, so the next tick with any slush shows the hint.
                if(slush.SlushPercent >= 0.95f)
                {
                    showTimer+=1;
                    if (showTimer >= 5)
                    {
                        slushLimit = 0.0f;
                    }
                }
            }           
        }
    }
	public void Clicked(RaycastHit hit) {
		if(!Configure.Instance.VR)
		{
			animator.SetTrigger("Start");
			TutorialRefresh();
		}
	}
	private void TutorialRefresh()
	{
		if(TutorialVisible)
		{
			// Using the scoop while the hint is visible stores the flag, so later enables start
			// with the 1.1 threshold.
			PlayerPrefs.SetInt("SlushScoopTutorial", 1);
			PlayerPrefs.Save();
			TutorialVisible = false;
            HideTutorial();
        }
	}
    void OnDestroy()
	{
		KeyBindings.ActionKey key = KeyBindings.Instance.GetKey(hotkeyAction);
		key.onTriggered -= OnHotkey;
    }

	void RemoveAnimation() {
		// 0.2 is taken from the raw amount, not the percentage. With maxAlpha 0.8 that is half the
		// full percentage.
		slush.RemoveSlush(0.2f);
		animator.SetFloat("Slush", slush.SlushPercent);
		animator.ResetTrigger("Start");
	}

	public void PlayAudio() {
		audioSource.Play();
	}

    public void ShowTutorial()
    {

        if (!Configure.Instance.Tutorials)
            return;
        // Uses the same single-slot and no-fish-fight rule as the rod hint.
        if (Game.ActiveTutorial == null && !player.fishFighting)
        {
            Game.ActiveTutorial = this;
            TutorialVisible =true;
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.Show("#USE_THE_SCOOP_TO_REMOVE_THE_ICE_FROM_THE_HOLE");
            }
            else
            {
                scoopTutorialAnimator.Play("Show");
            }
               
        }
    }

    public void HideTutorial(float normalizedTime = 0)
    {
        if ((ITutorial)this == Game.ActiveTutorial)
        {
            Game.ActiveTutorial = null;
            TutorialVisible = false;
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.HideTutorial();
            }
            else
                scoopTutorialAnimator.Play("Hide", 0, normalizedTime);
        }
    }
}
