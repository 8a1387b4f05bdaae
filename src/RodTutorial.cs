/*
 * Shows a "move the rod" hint when the rod is down and has been still long enough. The wait grows
 * with the square of how often the hint has been dismissed, and that count persists through
 * Configure.RodTutorialSeen. Only one tutorial shows at a time through the shared
 * Game.ActiveTutorial slot, and this hint gives way whenever SlushScoop.TutorialVisible is set. In
 * VR the hint goes through VRTutorial; otherwise this object's Animator plays it.
 */
using UnityEngine;
using NorvaDex;
public class RodTutorial : MonoBehaviour, ITutorial
{
    Animator animator;
    public FishingScene scene;
    float lastMove;
    public float timesShown;
    public float showTutorialAfter = 1f;
    bool playing;
    public bool showOnMobile;

    void Awake()
    {
        // With showOnMobile off, the object deactivates itself before the Animator is fetched.
        if (!showOnMobile)
        {
            gameObject.SetActive(false);
            return;
        }
        animator = GetComponent<Animator>();
        Translate.Children(gameObject);
        // Half the stored count, capped at 2. For example, 3 dismissals give 1.5.
        timesShown = Mathf.Clamp(0.5f * Configure.Instance.RodTutorialSeen, 0f, 2f);
    }
    void OnEnable()
    {
        lastMove = Time.time;
        scene.OnRodMove += RodMoved;
        // Playing "Hide" at normalized time 1 jumps to the end of that state, so the hint starts
        // hidden without animating.
        animator.Play("Hide", 0, 1f);
        playing = false;
    }
    void OnDisable()
    {
        scene.OnRodMove -= RodMoved;
    }
    void RodMoved(Vector3 moveDelta)
    {
        // Movements shorter than 0.01 do not count as moving the rod.
        if (moveDelta.magnitude >0.01f)
        {
            lastMove = Time.time;
            if (playing)
            {
                // Each dismissal by moving the rod adds 1 here and 1 to the stored count, so the
                // next wait grows.
                timesShown++;
                HideTutorial(0);
                Configure.Instance.RodTutorialSeen++;
            }
        }

    }
    private void Update()
    {
        if (scene.playerLogic.MyRodState == PlayerFishingLogic.RodState.Down)
        {
            // The idle time needed is showTutorialAfter × (1 + timesShown²). With 1 s and
            // timesShown 1.5 this is 3.25 s.
            if (!playing
                &&(lastMove + showTutorialAfter + showTutorialAfter * timesShown * timesShown < Time.time)
                && !SlushScoop.TutorialVisible)
            {
                ShowTutorial();
            }
            else if (playing && SlushScoop.TutorialVisible)
            {
                HideTutorial();
            }
        }
        else
        {
            if (playing)
            {
                // Leaving the Down state while the hint plays counts as a dismissal, through a
                // fake upward move of length 1.
                RodMoved(Vector3.up);
            }
            // The idle timer keeps restarting while the rod is not down.
            lastMove = Time.time;
        }
    }
    public void ShowTutorial()
    {
        if (!Configure.Instance.Tutorials)
            return;
        // If the slot is taken or a fish is being fought, playing stays false, so Update tries
        // again on later frames.
        if (Game.ActiveTutorial == null && !scene.playerLogic.fishFighting)
        {
            playing = true;
            Game.ActiveTutorial = this;
            if (Configure.Instance.VR)
            {
                if(Configure.Instance.Tutorials )
                    VRTutorial.Instance.Show("#MOVE_THE_ROD_TO_CATCH_FISH");
            }else
                animator.Play("Show");
        }
    }
    
    public void HideTutorial(float normalizedTime = 0)
    {
        // Only the tutorial holding the shared slot may clear it.
        if ((ITutorial)this == Game.ActiveTutorial)
        {
            Game.ActiveTutorial = null;
            playing = false;
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.HideTutorial();
            }
            else
                animator.Play("Hide",0, normalizedTime);
        }
    }
}
