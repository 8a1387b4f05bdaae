/*
 * Shows VR tutorial hints through an animator with Show and Hide states, reached through a static
 * Instance that points to the most recently enabled copy. Show waits for an optional delay and for
 * any popup to close, then sets translated text, pulses the controller and plays Show, optionally
 * scheduling an automatic hide. One hide coroutine counts down a shared timer that later
 * SetHideTime calls reset.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For displaying VR tutorial hints.
/// </summary>
public class VRTutorial : MonoBehaviour, ITutorial
{
    /// <summary>
    /// Set on enable and cleared on disable only if it is still this instance, so disabling an
    /// older copy does not unset a newer one.
    /// </summary>
    private static VRTutorial activeInstance;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private Text text;

    [HideInInspector]
    public VRControllerBase controller;

    private Coroutine hideCoroutine;
    private float hideTimer = -99f;

    /// <summary>
    /// Singleton
    /// </summary>
    public static VRTutorial Instance
    {
        get
        {
            return activeInstance;
        }
    }

    private void Start()
    {
        gameObject.AddComponent<DisableCanvasInteraction>();
    }

    private void OnEnable()
    {
        activeInstance = this;
        // A normalized time of 1 jumps to the end of Hide, so the hint starts hidden.
        HideTutorial(1f);
    }

    private void OnDisable()
    {
        // Cleared so the next SetHideTime starts a new countdown.
        hideCoroutine = null;
        if (activeInstance == this)
        {
            HideTutorial(1f);
            activeInstance = null;
        }
    }

    public void SetText(string text)
    {
        this.text.text = NorvaDex.Translate.String(text);
    }

    public void ShowTutorial()
    {
        // Needs controller to be assigned before any hint is shown.
        controller.TriggerPulse(2, 0.05f, 0.05f, 0.1f);
        animator.Play("Show");
    }

    public void HideTutorial(float normalizedTime = 0)
    {
        // Skipping when already in Hide stops repeated calls from restarting the hide animation.
        if(!animator.GetCurrentAnimatorStateInfo(0).IsName("Hide"))
        {
            animator.Play("Hide", 0, normalizedTime);
        }
    }

    public void Show(string text, float time = 0f, float delay = 0f)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        StartCoroutine(ShowIt(text, time, delay));
    }

    private System.Collections.IEnumerator ShowIt(string text, float time, float delay)
    {
        while (delay > 0f)
        {
            yield return null;
            delay -= Time.deltaTime;
        }

        while (PopupOnTop())
        {
            yield return null;
        }

        SetText(text);
        ShowTutorial();

        if (time > 0)
        {
            SetHideTime(time);
        }
    }

    /// <summary>
    /// Set custom time for hiding the tutorial after opening it. 
    /// </summary>
    public void SetHideTime(float time)
    {
        hideTimer = time;
        // A running countdown is kept and just given the new time; for example, calling with 3
        // during a countdown restarts it at 3 seconds.
        if (hideCoroutine == null)
        {
            hideCoroutine = StartCoroutine(HideCoroutine());
        }
    }

    /// <summary>
    /// Is there popup window on top of the gameplay
    /// </summary>
    private bool PopupOnTop()
    {
        GameObject gameplayObject = NorvaDex.ScreenManager.Instance.PeekScene(false);
        if(gameplayObject && gameplayObject.GetComponentInChildren<NorvaDex.PopupScreen>())
        {
            return true;
        }
        return false;
    }

    private System.Collections.IEnumerator HideCoroutine()
    {
        while(hideTimer > 0f)
        {
            yield return null;
            hideTimer -= Time.deltaTime;
        }

        if (gameObject.activeInHierarchy)
        {
            HideTutorial(0f);
        }

        hideCoroutine = null;
    }
}
