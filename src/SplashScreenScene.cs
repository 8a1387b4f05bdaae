/*
 * Splash screen that writes the logoAlpha values into the logo materials every frame. It moves to
 * the main menu after timeToContinue seconds, on any key press, or on a left click. On leaving,
 * the mobile build turns off screen sleep, halves the resolution unless HighResolution is set, and
 * applies the configured mobile quality level.
 */
using UnityEngine;
using NorvaDex;

public class SplashScreenScene : GameScreen 
{
    public float logoAlpha;
    public float logoAlpha2;
    public Material logoMaterial;
    public Material logoMaterial2;
    [SerializeField]
    bool isMobile;

    public float timeToContinue = 5.0f;

    public override void Update()
    {
        base.Update();
        if(logoMaterial)
        {
            logoMaterial.SetFloat("_Alpha", logoAlpha);
        }
        if(logoMaterial2)
        {
            logoMaterial2.SetFloat("_Alpha", logoAlpha2);
        }

        // The countdown uses scaled time, so with a time scale of 1 the default of 5 runs out
        // after about five seconds.
        timeToContinue = timeToContinue - Time.deltaTime;
        if (Input.anyKeyDown || Input.GetMouseButtonDown(0) || timeToContinue < 0)
        {
            ScreenManager.Instance.ReplaceScene("MainMenuScene");
        }

    }

    public override void OnDeactivate()
    {
        if (isMobile)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (!Configure.Instance.HighResolution)
            {
                // The resolution is halved and stays full screen; for example, 1920x1080 becomes
                // 960x540.
                Screen.SetResolution(Screen.width / 2, Screen.height / 2, true);
            }
            QualitySettings.SetQualityLevel(Configure.Instance.MobileQuality);
        }
        
        base.OnDeactivate();
    }
    
    /// <summary>
    /// The override has an empty body, so the back button cannot leave the splash screen.
    /// </summary>
    public override void OnBackButton()
    {
        return;
    }
}
