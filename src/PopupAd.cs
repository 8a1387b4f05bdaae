/*
 * Popup that pauses the game, plays a video ad, and allows closing once a five-second unscaled
 * countdown ends or the ad is skipped or finished. Key bindings and game sound are paused from
 * Awake until OnDisable. Offline, the time scale is 0 while it is open. ClosePopup always reports
 * whether the ad played to the end.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using NorvaDex;

public class PopupAd : NorvaDex.PopupScreen
{
    public Text buttonText;
    private bool adFinished = false;
    private float timer = 5f;
    private bool waiting = true;
    public bool canSkip = true;

    void Awake()
    {
        KeyBindings.Instance.EnableKeys(false);
        SoundTable.Instance.SetGamePaused(true);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        SoundTable.Instance.SetGamePaused(false);
        KeyBindings.Instance.EnableKeys(true);
    }

    public override void Start()
    {
        base.Start();

        if (!Configure.Instance.IsOnline)
        {
            // Freezes the offline game; online play keeps running.
            Time.timeScale = 0;
        }

        if (Advertisement.IsReady())
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = AdCallbackhandler;
            // Skippable popups use the "video" placement; otherwise "rewardedVideo".
            Advertisement.Show(canSkip ? "video" : "rewardedVideo", options);
        }
    }

    public override void Update()
    {
        base.Update();

        // Only update timer if add is happening
        if (!waiting) return;

        // Unscaled time, so the countdown still runs when the time scale is 0.
        timer -= Time.unscaledDeltaTime;
        if (buttonText)
        {
            // Shows whole seconds, truncated: 4.7 gives 4.
            buttonText.text = string.Format(Translate.String("#AD_SKIP"), (int)timer);
        }

        if (timer <= 0)
        {
            waiting = false;
            if (buttonText)
            {
                buttonText.text = Translate.String("#CLOSE");
            }
        }
    }

    /// <summary>
    /// Redirect the player to the play store page
    /// </summary>
    public void OnAd()
    {
        Application.OpenURL("market://details?q=pname:com.example.premiumpool/");
    }

    public void OnContinue()
    {
        // Closing is blocked until the timer runs out or the ad ends.
        if (waiting) return;

        Time.timeScale = 1;
        base.OnBackButton();

        UISoundEffects.Instance.PlayOneShot("general_menu_change_1_end", true);
    }

    public override void OnBackButton()
    {
        if (waiting) return;

        Time.timeScale = 1;
        base.OnBackButton();
    }

    public override void ClosePopup(bool ok)
    {
        // The given flag is ignored; the result is true only after a finished ad.
        base.ClosePopup(adFinished);
    }

    private void AdCallbackhandler(ShowResult result)
    {
        adFinished = result == ShowResult.Finished;

        switch (result)
        {
			case ShowResult.Skipped:
			case ShowResult.Finished:
                // Skipped and Finished close at once. Any other result leaves the popup waiting
                // for its timer.
                waiting = false;
                OnContinue();
                break;
        }
    }
}
