/*
 * Screen for picking a tournament. Start builds pages of six tournament buttons, one grid per
 * page, and shows the first page. The page then changes through the mouse wheel, horizontal mouse
 * drags, the on-screen arrows or a VR controller pad. Every page change runs a hide coroutine on
 * the old page and a show coroutine on the new one, and no other change is accepted until both
 * finish. Clicking a button selects that tournament and accepts it at once, replacing this screen
 * with the current-tournament screen.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using VRTK;

public class TournamentsScene : NorvaDex.GameScreen
{
	
	public float buttonIntervals = 0.1f;
	public GameObject tournamentSelectionButtonPrefab;
	public GameObject gridPrefab;
	[SerializeField]
	private Button startButton;
	[SerializeField]
	private Button prevPageButton;
	[SerializeField]
	private Button nextPageButton;

	/// <summary>
	/// Set once a held drag passes 5% of the screen width, so a drag that ends on a button does not
	/// select it.
	/// </summary>
	private bool dragging = false;
	private float dragAmount = 0;
	private Vector3 prevMouse;
	private Tournament[] tournaments;
	private string selectedTournament;
	private WaitForSeconds interval;
	private SteamVR_TrackedController vrController;
	private float VRJoystickTimer = 0;

	public RectTransform tournamentsList;
	private Transform[] grids;
	private Coroutine showPage;
	private Coroutine hidePage;
	private int currentPage;
	/// <summary>
	/// HidePage increments this once per button and ShowPage counts it down, so the new page waits
	/// roughly as long as the old one took to hide.
	/// </summary>
	private int buttonCount = 0;

	public override void Start () 
	{
		base.Start ();
		interval = new WaitForSeconds (buttonIntervals);
		PopulateTournamentsList();

		if (startButton == null)
			startButton = GameObject.Find ("btn_start").GetComponent<Button>();

		if (selectedTournament == null && startButton != null)
			startButton.interactable = false;

		// On Oculus the VRTK touchpad axis drives paging; otherwise SteamVR pad clicks do.
		if (Configure.Instance.VR)
		{
			SteamVR_Camera steamCamera = SteamVR_Render.Top();
			Transform root = steamCamera.transform.parent;
			vrController = root.GetComponentFromChildrenRecursive<SteamVR_TrackedController> ();

			if (Configure.Instance.Oculus) 
			{
				VRTK_ControllerEvents oculusControllerEvents = vrController.GetComponent<VRTK_ControllerEvents>();

				if (!oculusControllerEvents)
				{
					oculusControllerEvents = vrController.gameObject.AddComponent<VRTK_ControllerEvents>();
				}

				oculusControllerEvents.TouchpadAxisChanged += TouchJoysticChanged;
			}
			else 
			{
				vrController.PadClicked += VRPadClicked;
			}
		}
	}

	public override void Update ()
	{
		base.Update ();

		if (!active)
			return;

		// Scrolling up (+1) moves to the next page and scrolling down to the previous one. Wheel
		// input is ignored while a page animates.
		Vector2 scrollDelta = Input.mouseScrollDelta;
		if (scrollDelta != Vector2.zero && hidePage == null && showPage == null) 
		{
			ChangePage ((int)Mathf.Sign(scrollDelta.y));
		}
		
		if (Input.GetMouseButtonDown (0)) 
		{
			dragAmount = 0;
			dragging = false;
			prevMouse = Input.mousePosition;
		}
		
		if(Input.GetMouseButton (0))
		{
			// Drag is measured as a fraction of screen width. On a 1920-pixel screen, moving 400
			// pixels right gives about 0.21, which passes 0.2 and turns to the previous page.
			// ChangePage then resets the amount, so one drag turns one page.
			dragAmount += ((Input.mousePosition.x - prevMouse.x) / Screen.width);
			dragging = dragging || Mathf.Abs(dragAmount) >= 0.05f;
			
			if(dragAmount > 0.2f)
			{
				ChangePage (-1);
			}
			else if(dragAmount < -0.2f)
			{
				ChangePage (1);
			}
			prevMouse = Input.mousePosition;
		}
		
	}

	void OnDestroy()
	{
		if (Configure.Instance.VR) {
			vrController.PadClicked -= VRPadClicked;
			if (Configure.Instance.Oculus) {
				VRTK_ControllerEvents oculusControllerEvents = vrController.GetComponent<VRTK_ControllerEvents>();
				if (oculusControllerEvents)
					oculusControllerEvents.TouchpadAxisChanged -= TouchJoysticChanged;
			}
		}
	}

	public override void OnBackButton()
	{
		StartCoroutine (HidePage (currentPage, -1));
		base.OnBackButton();
	}

	/// <summary>
	/// Needs a non-empty selection. StartTournament clears any previous results before the screen
	/// switches to "CurrentTournament".
	/// </summary>
	public void OnAccept()
	{
		if (selectedTournament != null && selectedTournament.Length > 0) 
		{
			Game.CurrentTournament = TournamentSetup.Instance.GetTournament (selectedTournament);
			Game.CurrentTournament.StartTournament ();
			StartCoroutine (HidePage (currentPage, -1));
			NorvaDex.ScreenManager.Instance.PopScene ();
			NorvaDex.ScreenManager.Instance.PushScene ("CurrentTournament", true, false);
		}
	}

	private void TouchJoysticChanged(object sender, ControllerInteractionEventArgs e)
	{
		// Pushing the touchpad past a quarter of its range turns one page. Further input is then
		// ignored for 0.75 seconds.
		if (VRJoystickTimer < Time.time && Mathf.Abs (e.touchpadAxis.x) > 0.25f) {
			VRJoystickTimer = Time.time + 0.75f;
			ChangePage ((int)Mathf.Sign (e.touchpadAxis.x));
		}
	}

	private void VRPadClicked(object sender, ClickedEventArgs e)
	{
		// Clicks within 0.1 of the pad centre change nothing.
		if (e.padX < -0.1f) {
			ChangePage (-1);
		} else if (e.padX > 0.1f) {
			ChangePage (1);
		}
	}

	private void PopulateTournamentsList()
	{
		for (int i = tournamentsList.childCount -1; i >= 0; i--) {
			Destroy (tournamentsList.GetChild (i).gameObject);
		}
		GameObject grid = null;

		tournaments = TournamentSetup.Instance.GetTournaments ();
		SelectableGroup group = gameObject.AddComponent<SelectableGroup>();
		group.Init (tournaments.Length);
		// One grid per six tournaments, rounded up: 13 tournaments give 12 / 6 + 1 = 3 grids.
		grids = new Transform[(tournaments.Length - 1) / 6 + 1];
		int gridIndex = 0;
		for (int i = 0; i < tournaments.Length; i++) 
		{
			if (i % 6 == 0) 
			{
				grid = Instantiate (gridPrefab);
				grid.transform.SetParent (tournamentsList, false);
				grids[gridIndex] = grid.transform;
				gridIndex++;
				var pos = grid.transform.localPosition;
				grid.transform.localPosition = pos; 
			}

			GameObject buttonObject = Instantiate(tournamentSelectionButtonPrefab);
			// The id is copied into a local each iteration so each button's listener selects its
			// own tournament.
			string tournamentId = tournaments[i].ID;
			TournamentButton tournamentButton = buttonObject.GetComponent<TournamentButton>();
			tournamentButton.InitButton(tournaments[i], i);
			tournamentButton.bigButton.onClick.AddListener (()=> OnTournamentSelected(tournamentId));
			buttonObject.transform.SetParent(grid.transform, false);
			group.Add(tournamentButton.bigButton.gameObject);
		}

		// Playing "Hide" at normalized time 1 shows the previous-page arrow already hidden on the
		// first page. The next-page arrow is hidden too when there is only one page.
		prevPageButton.transform.parent.GetComponent<Animator> ().Play ("Hide", 0,1);
		if (grids.Length == 1) 
		{
			nextPageButton.transform.parent.GetComponent<Animator> ().Play ("Hide", 0,1);
		}

		showPage = StartCoroutine (ShowPage (0, -1));
	}

	/// <summary>
	/// Turns one page in the given direction, clamped to the existing pages. The arrow buttons are
	/// shown or hidden as the first or last page is entered or left.
	/// </summary>
	public void ChangePage(int direction)
	{
		dragAmount = 0;
		if (showPage != null || hidePage != null)
			return;

		int newPage = Mathf.Clamp (currentPage + direction, 0, tournamentsList.transform.childCount -1);
		if (currentPage == newPage)
			return;

		UISoundEffects.Instance.PlayOneShot ("general_menu_change_1_end", true);
		hidePage = StartCoroutine (HidePage (currentPage, direction));

		if (newPage == 0) 
		{
			prevPageButton.transform.parent.GetComponent<Animator> ().Play ("Hide");
		}
		else if (currentPage == 0) 
		{
			prevPageButton.transform.parent.GetComponent<Animator> ().Play ("Show");
		}

		if (newPage == grids.Length -1) 
		{
			nextPageButton.transform.parent.GetComponent<Animator> ().Play ("Hide");
		}
		else if (currentPage == grids.Length -1) 
		{
			nextPageButton.transform.parent.GetComponent<Animator> ().Play ("Show");
		}

		currentPage = newPage;
		showPage = StartCoroutine (ShowPage (currentPage, direction));
	}

	private IEnumerator HidePage(int pageIndex, int  direction)
	{

		for (int i = 0; i < 6; i++) 
		{
			int buttonIndex = i;
			buttonCount++;
			if (direction == -1) 
			{
				// When moving backwards, buttons hide in swapped pairs: i = 0, 1, 2, 3 give
				// indices 1, 0, 3, 2. Indices past the last child are skipped.
				buttonIndex += (i+1) % 2;
				buttonIndex -= i %2;

				if(buttonIndex < grids[pageIndex].childCount)
					grids[pageIndex].GetChild(buttonIndex).GetComponent<TournamentButton>().Play ("HideToRight");
			}
			else
			{
				grids[pageIndex].GetChild(buttonIndex).GetComponent<TournamentButton>().Play ("HideToLeft");
			}

			yield return interval;
		}
		hidePage = null;
	}

	private IEnumerator ShowPage(int pageIndex, int direction)
	{
		// Waits one interval, then one more interval per button the hide coroutine has counted,
		// before showing anything.
		yield return interval;
		while (buttonCount > 0) 
		{
			buttonCount--;
			yield return interval;
		}
		int buttonIndex = 0;
		for (int i = 0; i < grids[pageIndex].childCount; i++) 
		{
			buttonIndex = i;
			if (direction == -1) 
			{
				buttonIndex += (i+1) % 2;
				buttonIndex -= i %2;
				if(buttonIndex < grids[pageIndex].childCount)
					grids[pageIndex].GetChild(buttonIndex).GetComponent<TournamentButton>().Play ("ShowFromLeft");
			}
			else
			{
				grids[pageIndex].GetChild(buttonIndex).GetComponent<TournamentButton>().Play ("ShowFromRight");
			}
			yield return interval;
		}
		showPage = null;

	}

	private void OnTournamentSelected(string tournamentId)
    {
		// Reselecting the same id does nothing, and a click that ends a drag only resets the drag.
		if (tournamentId.Equals(selectedTournament))
			return;
		if (dragging) {
			dragAmount = 0;
			return;
		}
		if (tournaments == null || tournaments.Length == 0) {
			tournaments = TournamentSetup.Instance.GetTournaments ();
		}
		selectedTournament = tournamentId;
		Tournament t = TournamentSetup.Instance.GetTournament (tournamentId);
		if (t == null) 
		{
			Debug.LogError ("Cannot find tournament " + tournamentId);
			return;
		}
		OnAccept ();
	}

}
