/*
 * Runs the main menu screen: on start it resets session state to offline with no active level,
 * tears down any leftover networking from an online match, and then fires a one-shot "menu loaded"
 * callback on the next frame. On the first start per process it may offer a rating popup after a
 * one-second delay. Button handlers push other scenes or popups through ScreenManager. In VR, help
 * and settings popups hide the menu canvas once its Hide animation finishes, and show it again
 * when the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using NorvaDex;
using SQLite;

public class MainMenuScene : GameScreen
{
    /// <summary>
    /// One-shot hook: Start invokes it one frame later through MenuLoadedInvoke and then sets it to
    /// null, so each subscription fires at most once per menu load.
    /// </summary>
    public static Action onMainMenuLoaded;
    [SerializeField]
    Canvas mainMenuCanvas;
    [SerializeField]
    GameObject[] activeOnMobile;
    [SerializeField]
    GameObject[] activeOnStandAlone;
    [SerializeField]
    GameObject exitButton;

    /// <summary>
    /// Static, so it keeps its value across scene reloads; the rating check runs only on the first
    /// Start in each process.
    /// </summary>
    static bool firstLaunch = true;

    /// <summary>
    /// Awake runs before Start, so DataManager is initialised before Start touches Configure and
    /// networking.
    /// </summary>
    public void Awake() {
        DataManager.Instance.Init();
    }

    /// <summary>
    /// The VRTK raycaster is enabled only while this screen is active and is turned off again in
    /// OnDeactivate.
    /// </summary>
    public override void OnActivate()
    {
        base.OnActivate();
        this.SetVRTKRaycaster(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        this.SetVRTKRaycaster(false);
    }

    public override void Start() {
		base.Start ();

		// Enable buttons as needed
		
		bool mobile = true;

        for (int i = 0; i < activeOnMobile.Length; ++i)
        {
            activeOnMobile[i].SetActive( mobile );
        }
        for ( int i = 0; i < activeOnStandAlone.Length; ++i )
        {
            activeOnStandAlone[i].SetActive( !mobile );
        }

        Configure.Instance.ActiveLevel = string.Empty;
        Configure.Instance.IsOnline = false;
        LevelScene.HasStarted = false;

        // Teardown in order: drop the raw transport connection, stop host and client, shut the
        // lobby, reset the server, shut all clients, then destroy client objects. Each step is
        // guarded, so it also runs harmlessly after a purely offline session.
        byte error;

        if ( NetworkManager.singleton && NetworkManager.singleton.client != null && NetworkManager.singleton.client.connection.hostId >= 0)
        {
            NetworkTransport.Disconnect(NetworkManager.singleton.client.connection.hostId, NetworkManager.singleton.client.connection.connectionId, out error);
            Debug.Log("Disconnect error " + error);
        }
        if ( NetworkManager.singleton )
        {
            NetworkManager.singleton.StopHost ();
            NetworkManager.singleton.StopClient ();
        }

        if ( LobbyManager.Instance )
        {
            LobbyManager.Instance.ShutDown();
        }

        if (NetworkServer.active)
        {
            NetworkServer.ClearLocalObjects();
            NetworkServer.Reset();
            NetworkServer.Shutdown();
        }

        if (NetworkManager.singleton && NetworkManager.singleton.IsClientConnected())
        {
            NetworkClient.ShutdownAll();
        }

        // A failure here is only logged, so the rest of Start still runs.
        try
        {
            ClientScene.DestroyAllClientObjects();
        }
        catch
        {
            Debug.Log("Failed to destroy client objects");
        }

        Configure.Instance.ActiveLevel = string.Empty;

        // The coroutine defers the call by one frame, so subscribers run after this Start has
        // finished.
        if ( onMainMenuLoaded != null )
            StartCoroutine(MenuLoadedInvoke());

        if ( firstLaunch )
        {
            firstLaunch = false;
            StartCoroutine( ShowRateMePopup() );
        }
	}

    IEnumerator ShowRateMePopup()
    {
        yield return new WaitForSeconds( 1.0f );
        Debug.Log( "Rate:" + Configure.Instance.GameStartedCount + ", rated:" + Configure.Instance.AppRated );
        // Shows only when GameStartedCount % 5 == 4 (counts 4, 9, 14, …) and the app is not yet
        // rated; for example, a count of 7 gives 2 and exits.
        if ( ( Configure.Instance.GameStartedCount % 5 ) != 4 || Configure.Instance.AppRated )
            yield break;
        var popup = ScreenManager.Instance.PushPopup( "PopupOkCancel", "#POPUP_RATE_ME_TITLE", "#POPUP_RATE_ME", "");
        popup.OnClose += (ok) =>
        {
            if ( ok )
            {
                // Only an OK answer stores AppRated = 1 and opens the store page; Cancel changes
                // nothing, so the popup comes back on the next qualifying count.
                PlayerPrefs.SetInt( "AppRated", 1 );
                PlayerPrefs.Save();
                Application.OpenURL( "market://details?id=com.example.app" );
            }
        };


    }

    IEnumerator MenuLoadedInvoke()
    {
        yield return null;
        onMainMenuLoaded();
        onMainMenuLoaded = null;
    }

    public void OnHelp()
    {
        var popup = ScreenManager.Instance.PushPopup( "PopupHelp", string.Empty, string.Empty, string.Empty );
        DisableCanvasOnVR( popup);
    }

    public void OnPlayerSettings()
    {
        ScreenManager.Instance.PushScene("PlayerSettings");
    }

    public void OnSettings()
    {
        var popup = ScreenManager.Instance.PushPopup( "PopupSettings", string.Empty, string.Empty, string.Empty );
        DisableCanvasOnVR(  popup);
    }

    /// <summary>
    /// Does nothing outside VR. Otherwise it subscribes the re-show handlers before hiding, so
    /// closing the popup reactivates the canvas and plays "Show".
    /// </summary>
    void DisableCanvasOnVR( PopupScreen popup )
    {
        if (!Configure.Instance.VR)
        {
            return;
        }

        popup.OnClose += ( ok ) =>
        {
            mainMenuCanvas.gameObject.SetActive( true );
        };

        popup.OnClose += ( ok ) =>
        {
            transitionAnimator.Play( "Show" );
        };

        ScreenToVR screenToVR = popup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR>();
        if (screenToVR)
        {
            screenToVR.useMenuBG = true;
        }
        transitionAnimator.Play( "Hide" );
        StartCoroutine( ReenableCanvas() );
    }

    IEnumerator ReenableCanvas()
    {
        // Waits until layer 0 of the animator reaches the end of its current state, then
        // deactivates the whole canvas.
        while ( transitionAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f )
            yield return null;

        mainMenuCanvas.gameObject.SetActive( false );
    }

    public void OnTournaments()
    {
        Configure.Instance.IsOnline = false;
        // With no tournament in progress this opens the tournament list; otherwise it resumes the
        // current one.
        if ( Game.CurrentTournament == null )
            ScreenManager.Instance.PushScene("Tournaments");
        else
            ScreenManager.Instance.PushScene("CurrentTournament");
    }

    public void OnSingleGame()
    {        
        Configure.Instance.IsOnline = false;

		string scene = "Mobile_SingleGameSettings";
		
		ScreenManager.Instance.PushScene(scene);
    }

    public void OnOnline()
    {
        ScreenManager.Instance.PushScene("OnlineMenu");
    }

    public void OnStore()
    {
        ScreenManager.Instance.PushScene("ShopScene");
    }

    public void OnLeaderboards()
    {
        ScreenManager.Instance.PushScene("Leaderboard");
    }

    public void OnStatistics()
    {
        ScreenManager.Instance.PushScene("StatisticsScene");
    }

    public override void OnBackButton()
    {
        OnExit();
    }

    public void OnExit()
    {
        // Back on the main menu asks before quitting. In VR the popup is shown as a dialog, and
        // only OK calls Application.Quit.
        PopupScreen popup = ScreenManager.Instance.PushPopup( "PopupOkCancel", "#POPUP_TITLE_QUIT_GAME", "#POPUP_QUIT_GAME", string.Empty );
            
        if ( Configure.Instance.VR )
            this.SetVRPopupAsDialog( popup );

        popup.OnClose += (bool ok) => 
        {
            if ( ok )
                Application.Quit();
        };
    }

    public void OpenDemoScene(){
        ScreenManager.Instance.PushScene("DemoMenu");
	}
}
