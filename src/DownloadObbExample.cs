/*
 * Holds the app back from the splash scene on Android until the main expansion (OBB) file is
 * present. Start runs TarkistaOBB, which finds the expansion folder and then either starts
 * loadLevel directly or first asks GooglePlayDownloader to fetch the file. The levelLoadCoroutine
 * field keeps loadLevel from starting twice. loadLevel polls for the file, then either switches
 * scene or loads the file while showing animated progress text. On platforms other than Android
 * nothing further happens after the first frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using NorvaDex;

public class DownloadObbExample : MonoBehaviour
{
	private string expPath;
	private string logtxt;
	private bool alreadyLogged;
	private bool downloadStarted;

	[SerializeField]
	TextAsset localizationFile;

	public Button downloadButton;
	public Text text;

	public Text loadingText;
	private Coroutine levelLoadCoroutine;

	private string nextScene = "SplashScreen";

	private void Awake() 
	{
		log("Checking for obb");
		downloadButton.gameObject.SetActive(false);
		loadingText.text = Translate.String("#LOADING");
	}
	
	private void log(string t)
	{
		// Keeps every message since startup, so the text field shows the whole history.
		logtxt = logtxt+t+"\n";
		print("OBB loader: "+t);
		
		if (text)
			text.text = logtxt;		
	}
	
	void Start () 
	{		
		StartCoroutine(TarkistaOBB());
	}
	
	IEnumerator TarkistaOBB()
	{
		// Waits one frame before checking the platform and storage.
		yield return null;
		
		if (GooglePlayDownloader.RunningOnAndroid() == false)
			yield break;
		
		expPath = GooglePlayDownloader.GetExpansionFilePath();
		// A null folder means external storage is unavailable. The coroutine then stops and the
		// scene is not changed.
		if (expPath == null) 
		{
			log("External storage is not available!");
			yield break;
		}
		
		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		string patchPath = GooglePlayDownloader.GetPatchOBBPath(expPath);
		
		yield return null;
		
		if (alreadyLogged == false)
		{
			alreadyLogged = true;
			log("expPath = "+expPath);
			log("Main = "+mainPath);

			if (mainPath != null)
			{
				log("Main = "+mainPath.Substring(expPath.Length));	
						
				// TarkistaOBB and FetchOBB both start loadLevel through this same check, so only
				// one polling loop ever runs.
				if (levelLoadCoroutine == null)
				{
					levelLoadCoroutine = StartCoroutine(loadLevel());
				}
			}
		}
		
		if (mainPath==null)
		{
			log("OBB does not exist, download required");
			loadingText.text = Translate.String("#ANDROID_CONTENT_DOWNLOAD_REQUIRED");
			FetchOBB();
		}

	}

	void FetchOBB() 
	{	
		GooglePlayDownloader.FetchOBB();
		
		if (levelLoadCoroutine == null)
		{
			levelLoadCoroutine = StartCoroutine(loadLevel());
		}
	}
	
	protected IEnumerator loadLevel()
	{
		string mainPath = null;
		//wait until obb file has been extracted
		do
		{
			// Polls every half second, with no time limit, until GetMainOBBPath returns a path.
			yield return new WaitForSeconds(0.5f);

			mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
			log ("waiting mainPath "+mainPath);
		} while(mainPath == null);
		
		
		if (downloadStarted == false)
		{
			downloadStarted = true;
			string uri = "file://" + mainPath;
			// If the file already exists, the download is skipped and the code goes straight to
			// nextScene.
			if (File.Exists(uri) || File.Exists(mainPath))
			{
				log (uri+" already exists");
				
				loadingText.text = Translate.String("#ANDROID_LOADING_COMPLETE");
				log("Trying to proceed to game");
				
				ScreenManager.Instance.ReplaceScene(nextScene);
				yield break;
			}
			
			//download file
			log("downloading " + uri);
			// Version 0 is passed as the cache version for this URL.
			WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
			
			WaitForSeconds wait = new WaitForSeconds(0.5f);
			int counter = 0;
			string loadingStr = Translate.String("#LOADING");
			while (!www.isDone)
			{
				counter++;
				string dots = string.Empty;
				int i = 0;
				while(i < counter)
				{
					dots += ".";
					i++;
				}
				// The dots grow from one to four, one per half-second tick. On the fourth tick the
				// counter resets and progress is logged, so progress appears in the log about
				// every two seconds.
				if (counter >= 4)
				{
					counter = 0;
					log (" - Download progress: " + www.progress);
				}
				loadingText.text = loadingStr + dots;
				yield return wait;
				
			}
			log("OBB loading completed, error:"+www.error);
			// On error the text reports the failure and the scene stays. Because downloadStarted
			// is already true, this block does not run again.
			if (www.error != null)
			{
				loadingText.text = Translate.String("#ANDROID_LOADING_ERROR");
				log("wwww error "+www.error);
			}
			else
			{
				loadingText.text = Translate.String("#ANDROID_LOADING_COMPLETE");
				log("Trying to proceed to game");
				
				ScreenManager.Instance.ReplaceScene(nextScene);
			}
			www.Dispose();
		}  
	}
	
}
