/*
 * Drives the in-level HUD. It wires the drill and pause buttons to the current LevelScene, hands
 * the level its timer text, and in VR moves the start countdown into world space beside the VR
 * timer. Level events hide the countdown 1.5 s after the competition starts, start a
 * once-per-second beep at fifteen seconds left and stop it at the end. A chain of coroutines shows
 * tutorial prompts: TutorialsCoroutine asks the player to reach the ice, then WaitSomeTime asks
 * them to drill, and leaving the ice restarts the chain.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MapUIController : MonoBehaviour
{
    [SerializeField]
    private Button drillButton;

    [SerializeField]
    private Button pauseButton;

    [SerializeField]
    private GameObject countdown;

    [SerializeField]
    private GameObject drillTutorial;

    [SerializeField]
    private GameObject goToIceTutorial;

    [SerializeField]
    private Text timer;

    [SerializeField]
    private Text timerVR;

    /// <summary>
    /// Handle of the running Beeping coroutine, kept so that EndBeeping can stop it.
    /// </summary>
    private Coroutine beeping;

    void OnEnable()
    {
        // Free competitions have no start countdown, so it is hidden at once.
        if (Game.CurrentCompetition.competitionType == CompetitionType.Free)
        {
            HideCountdown();
        }

        LevelScene.OnCompetitionStart += DisableCountDown;
        // Competition start has two handlers: one schedules the countdown hide, the other may
        // begin the tutorials.
        LevelScene.OnCompetitionStart += ShowGoToIceTutorial;
        LevelScene.On15SecondsLeft += StartBeeping;
        LevelScene.OnCompetitionEnd += EndBeeping;
    }

    void OnDisable()
    {
        LevelScene.OnCompetitionStart -= DisableCountDown;
        LevelScene.OnCompetitionStart -= ShowGoToIceTutorial;
        LevelScene.On15SecondsLeft -= StartBeeping;
        LevelScene.OnCompetitionEnd -= EndBeeping;
    }
    
    // Use this for initialization
    void Start()
    {
        LevelScene level = Configure.Instance.CurrentLevel;
        // The lambdas capture level, so the buttons keep calling the level that was current at
        // Start.
        drillButton.onClick.AddListener(() => level.OnDrill());
        pauseButton.onClick.AddListener(() => level.OnBackButton());

        level.LevelUI = gameObject;

        // The level writes the time left into the chosen text only.
        level.Timer = Configure.Instance.VR ? timerVR : timer;
        level.Timer.text = Game.CurrentCompetition.TimeLeftString; // initialize time left string.

        if (Configure.Instance.VR)
        {
            // The countdown keeps its world position when reparented. The next lines make its
            // canvas world-space at unit scale, 190 units along the VR timer's up direction, with
            // no rotation.
            countdown.transform.SetParent(timerVR.transform.parent, true);

            Canvas canvas = countdown.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.transform.localScale = Vector3.one;
            countdown.transform.localPosition = timerVR.transform.up * 190f;
            countdown.transform.rotation = Quaternion.identity;

            StartCoroutine(VRCountdown());
        }
    }

    IEnumerator VRCountdown()
    {
        // The VR timer stays hidden while the countdown is active and returns once HideCountdown
        // deactivates it.
        timerVR.enabled = false;

        while (countdown.gameObject.activeSelf)
        {
            yield return null;
        }

        timerVR.enabled = true;
    }

    void ShowGoToIceTutorial()
    {
        if (Configure.Instance.Tutorials)
        {
            StartCoroutine(TutorialsCoroutine());
        }
    }

    IEnumerator TutorialsCoroutine()
    {
        // Prompts begin 10 s after the competition starts.
        yield return new WaitForSeconds(10f);

        // first time running, dont bother the player. 
        if (PlayerPrefs.GetInt("ShowDrillTutorial", 0) == 0 && !AchievementManager.Instance.Achieved(Achievements.ACH_CATCH_FIRST))
        {
            // This runs only while the ShowDrillTutorial preference is 0 and the first-catch
            // achievement is missing.
            Player player = Configure.Instance.CurrentLevel.LocalPlayer;
            // A player already on drillable ice goes straight to the drill prompt.
            if (player.CanDrillAtPoint(player.transform.position))
            {
                ShowDrillTUtorial();
            }
            else
            {
                // Show Go to Ice tutorial
                if (Configure.Instance.VR)
                {
                    if (Configure.Instance.Tutorials)
                    {
                        VRTutorial.Instance.Show("#FIND_A_FISHING_SPOT_ON_THE_ICE");
                    }
                }
                else
                {
                    goToIceTutorial.SetActive(true);
                    goToIceTutorial.GetComponent<Animator>().Play("Show");
                }
                // wait untill player is on the ice
                bool playerOnIce = player.CanDrillAtPoint(player.transform.position);
                // Checked every frame; the chain moves on only once the player stands on ice.
                while (!playerOnIce)
                {
                    yield return null;
                    playerOnIce = player.CanDrillAtPoint(player.transform.position);
                }

                // Show tutorial to drill
                ShowDrillTUtorial();
            }
        }
    }

    void ShowDrillTUtorial()
    {
        if (Configure.Instance.VR)
        {
            VRTutorial.Instance.HideTutorial();
        }
        else if (goToIceTutorial.activeInHierarchy)
        {
            goToIceTutorial.GetComponent<Animator>().Play("Hide");
        }

        // Hides the reach-the-ice prompt and gives the player 10 s before the drill check.
        StartCoroutine(WaitSomeTime());
    }

    IEnumerator WaitSomeTime()
    {
        yield return new WaitForSeconds(10f);

        // Player drilled properly, dont bother showing drill tutorial anymore.
        if (((UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer).HolesDrilled > 0)
        {
            // Saving 1 keeps TutorialsCoroutine from showing prompts in later competitions.
            PlayerPrefs.SetInt("ShowDrillTutorial", 1);
            PlayerPrefs.Save();

            if (!Configure.Instance.VR)
            {
                drillTutorial.GetComponent<Animator>().Play("Hide");
                goToIceTutorial.GetComponent<Animator>().Play("Hide");
            }
            else
            {
                VRTutorial.Instance.HideTutorial();
            }

            yield break;
        }

        // if show the drill tutorial, check if player managed to go to a fishing position.
        Player player = Configure.Instance.CurrentLevel.LocalPlayer;
        // Only an idle or running player gets the drill prompt; in any other state the coroutine
        // ends without it.
        if (player.CurrentState == Player.PlayerState.Idle || player.CurrentState == Player.PlayerState.Running)
        {
            // drill if player is in a good spot
            if (Configure.Instance.Tutorials)
            {
                if (!Configure.Instance.VR)
                {
                    drillTutorial.SetActive(true);
                    drillTutorial.GetComponent<Animator>().Play("Show");
                }
                else
                {
                    VRTutorial.Instance.Show("#DRILL_A_HOLE_ON_THE_ICE");
                }
            }

            // wait until the player starts drilling
            while (player.CurrentState != Player.PlayerState.Drilling)
            {
                // if player moves away, go back to other message
                bool playerOnIce = player.CanDrillAtPoint(player.transform.position);
                // Walking off the ice hides the drill prompt and restarts the chain through
                // ShowGoToIceTutorial, which waits another 10 s.
                if (!playerOnIce)
                {
                    if (Configure.Instance.VR)
                    {
                        VRTutorial.Instance.HideTutorial();
                    }
                    else if (drillTutorial.gameObject.activeInHierarchy)
                    {
                        drillTutorial.GetComponent<Animator>().Play("Hide");
                    }

                    ShowGoToIceTutorial();
                    yield break;
                }
                yield return null;
            }
            // Drilling has started, so the prompt is removed.
            if (Configure.Instance.VR)
            {
                VRTutorial.Instance.HideTutorial();
            }
            else
            {
                if (drillTutorial.gameObject.activeInHierarchy)
                {
                    drillTutorial.GetComponent<Animator>().Play("Hide");
                }
                drillTutorial.SetActive(false);
            }

            yield break;
        }
    }

    private void DisableCountDown()
    {
        StartCoroutine(WaitDisable());
    }

    IEnumerator WaitDisable()
    {
        // Keeps the countdown visible for 1.5 s after the start event.
        yield return new WaitForSeconds(1.5f);

        HideCountdown();
    }

    private void HideCountdown()
    {
        // Unity's null check is also true for a destroyed object.
        if (countdown != null)
        {
            countdown.SetActive(false);
        }
    }

    private void StartBeeping()
    {
        beeping = StartCoroutine(Beeping());
    }

    private void EndBeeping()
    {
        // Stops only a beep that was started, and only while the object is active. The Beeping
        // loop also ends by itself once the object goes inactive.
        if (gameObject.activeInHierarchy && beeping != null)
        {
            StopCoroutine(beeping);
        }
    }

    private IEnumerator Beeping()
    {
        // One wait object is reused for every one-second beep.
        WaitForSeconds wait = new WaitForSeconds(1.0f);

        while (gameObject.activeInHierarchy)
        {
            UISoundEffects.Instance.PlayOneShot("timer_beep_1", true);
            yield return wait;
        }
    }
}
