/*
 * On Start, this turns on the Android content downloader. InitGame reads command-line tokens and
 * stores ports on LobbyManager. It queues connect and password actions on
 * MainMenuScene.onMainMenuLoaded, so they run only once the main menu has loaded, and then loads
 * the SplashScreen scene. The +vive token hands that scene load to a coroutine that first switches
 * VR on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections;
using UnityEngine.Networking;

public class CommandLineScene : MonoBehaviour {

	public DownloadObbExample androidContentDownloader; 

	public void Start() {
		DownloadOBBPackage();
	}

	void DownloadOBBPackage() {
		this.androidContentDownloader.gameObject.SetActive(true);
	}

	public void InitGame() {

		try {
			string[] args = System.Environment.GetCommandLineArgs ();
			bool loadSplashscreen = true;

			// Each option takes its value from the next argument, so the bounds check skips an
			// option left at the end with no value.
			for (int i = 0; i < args.Length; i++) {
				//Expect something like:  +connect [ip]:[optionalPort]
				string token = args[i];
				if (token == "+connect" && (i+1) < args.Length) {
					string param = args[i+1]; 
					string[] split = param.Split(':');
					// Only the host:port form connects; text with no colon or with extra colons
					// splits into a different count and is ignored.
					if ( split.Length == 2 ) {
						Connect(split[0],split[1]);
					}
				} else if (token == "+password" && (i+1) < args.Length) {
					string param = args [i + 1];
					MainMenuScene.onMainMenuLoaded += delegate {
						((MyNetworkManager)NetworkManager.singleton).clientPassword = param; 
					};

				} else if (token == "+vive") {
					StartCoroutine(WaitForVR());
					loadSplashscreen = false;
				} else if (token == "+port" && (i+1) < args.Length) {
					int port = -1;
					if (int.TryParse(args[i+1],out port)) {
						LobbyManager.DEFAULT_PORT = port;
					}
				} else if (token == "+outport" && (i + 1) < args.Length) {
					int outPort = -1;
					if (int.TryParse(args[i+1],out outPort)) {
						LobbyManager.OUT_PORT = outPort;
					}
				}
			}
			
			if( loadSplashscreen ) {
				SceneManager.LoadScene("SplashScreen");
			}
		} catch(System.Exception ex) {
			Debug.Log (ex.GetType() + " " + ex.StackTrace);
			SceneManager.LoadScene("SplashScreen");
		}

	}

	/// <summary>
	/// This retries the OpenVR load every 0.25 s. The counter goes from -1 to 20, so there are at
	/// most 21 tries (about 5 s), and after that the splash screen loads whatever the result.
	/// </summary>
	IEnumerator WaitForVR() {
		int counter = -1;
		bool success = false;
		float waitTime = 0.25f;
		var wait = new WaitForSeconds(waitTime);
		while( counter  < 20 && !success ) {
			counter ++;
			UnityEngine.VR.VRSettings.enabled = true;
			UnityEngine.VR.VRSettings.LoadDeviceByName("OpenVR");
            Configure.Instance.VR = true;
			yield return wait;
			success = Configure.Instance.VR;
		}

		SceneManager.LoadScene("SplashScreen");
	}

	private void Connect(string ip, string strPort) {
		int port = LobbyManager.DEFAULT_PORT;
		if (!int.TryParse(strPort,out port)) {
			port = LobbyManager.DEFAULT_PORT;
		}

		MainMenuScene.onMainMenuLoaded += delegate {
			Configure.Instance.IsOnline = true;

			MyNetworkManager networkManager = (MyNetworkManager)NetworkManager.singleton;
			HostData game = new HostData {
				ip = ip,
				port = port
			};

			//invokes connecting menu after MyNetworkManagers callbacks called
			LobbyManager.Instance.OpenConnectingPopup();
			
			//connect
			networkManager.CreateClient(game);
		};

	}
}
