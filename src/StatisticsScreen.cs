/*
 * Browses recorded catch statistics per competition map: a map list, a list of the species caught
 * on the chosen map with catch counts, a heat map of catch positions painted into a runtime
 * texture, and a details panel for single catches. Start creates the texture and fills the map
 * list. Picking a map loads that map's catches into fishStats and rebuilds the species list one
 * frame later, with an ALL row first. Picking a species reloads fishStats, filtered and sorted by
 * weight, and redraws the heat map. Its detail button lists individual catches, and picking one
 * fills the right-hand panel.
 */
using System;
using System.Collections;
using NorvaDex;
using SQLite;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Diagnostics;

public class StatisticsScreen : GameScreen
{
	public GameObject selectablePrefab;
	public GameObject selectablePrefabMobile;
	/// <summary>
	/// Prefab used for plain list rows; Start always sets it to the mobile variant.
	/// </summary>
	GameObject listObjectPrefab;

	[Header("First Panel")]
	public GameObject mapList;
	public GameObject fishesList;
	public GameObject selectablePrefab_dualButton;
	public GameObject selectablePrefab_dualMobile;
	/// <summary>
	/// Row prefab with a secondary button, used for species rows and the ALL row; set in Start.
	/// </summary>
	GameObject dualButtonPrefab;

	public Image 	specieLocationImage;
	public Scrollbar fishesListScrollbar;

	[Header("Second Panel")]
	public GameObject fishList;
	public GameObject fishStatList;
	public Text fishDetailsTitle;
	public RectTransform singleFishPosition;
	public GameObject detailPrefab;
	public GameObject detailPrefabMobile;

	public GameObject detailPrefab_wind;
	public GameObject detailWindMobile;
	GameObject statDetails;
	GameObject statDetailsWind;

	public GameObject detailSubcategory;
	public GameObject detailSubcategoryMobile;
	GameObject subcategoryPrefab;

	[Space(10)]
	public LoadLevelMap mapLoader;
	public LoadLevelMap mapLoader2;
	public Button btn_Back;

	/// <summary>
	/// Database file name passed to every DatabaseConnection.GetConnection call on this screen.
	/// </summary>
	string selectedDB = "FishStatistics.db";

	/// <summary>
	/// Square heat-map texture created in Start at the map's resolution, cleared and redrawn by
	/// DrawMap.
	/// </summary>
	Texture2D specieLocationTexture;
	/// <summary>
	/// Base spot colour; DrawMap lowers its alpha to 0.1 before painting so overlapping spots build
	/// up gradually.
	/// </summary>
	Color spotCol = Color.red;
	[SerializeField]
	private Material fishLocationMaterial;

	/// <summary>
	/// Last loaded map; OnMapSelected returns early when the same id arrives again, and the first
	/// call always proceeds because this starts null.
	/// </summary>
	string selectedMapID;
	/// <summary>
	/// Reset to "empty" on every map change, so any species id, including "ALL", counts as a new
	/// selection afterwards.
	/// </summary>
	string selectedSpeciesID;
	/// <summary>
	/// Query shared by several handlers: OnMapSelected sets it to every catch on the map, and
	/// PopulateSpeciesList counts against that. OnSpeciesSelected and ShowSpecieDetails later
	/// replace it with filtered, weight-sorted queries.
	/// </summary>
	TableQuery<FishStatistic> fishStats;

	/// <summary>
	/// Read by OnBackButton to decide whether Back closes the details panel or leaves the screen.
	/// </summary>
	bool showingDetails;

	Transform windIndicator;

    public override void Start()
    {

		base.Start();

        // The mobile prefabs are chosen unconditionally; later code only instantiates through
        // these copies.
        dualButtonPrefab = selectablePrefab_dualMobile;
		listObjectPrefab = selectablePrefabMobile;
		statDetails = detailPrefabMobile;
		statDetailsWind = detailWindMobile;
		subcategoryPrefab = detailSubcategoryMobile;

		// Removing existing listeners first means the Back button runs only this screen's
		// OnBackButton.
		btn_Back.onClick.RemoveAllListeners();
		btn_Back.onClick.AddListener (
			() => { OnBackButton();}
			);

		int mapResolution = mapLoader.MapResolution();
		specieLocationTexture = new Texture2D (mapResolution, mapResolution, TextureFormat.ARGB32, false);
		// The sprite covers the whole texture with a centred pivot, so texture pixels map
		// one-to-one onto the map image.
		specieLocationImage.sprite = Sprite.Create (specieLocationTexture, new Rect(0f,0f, specieLocationTexture.width, specieLocationTexture.height), new Vector2(0.5f, 0.5f));
		// The material gets the map's depth texture later, in OnMapSelected.
		specieLocationImage.material = fishLocationMaterial;


		PopulateMapList ();
			
    }

	/// <summary>
	/// Inserts one synthetic catch. FishID is a single bit: for Random.Range(0, 4) returning 3 it
	/// is 1 &lt;&lt; 3 = 8, and the int upper bound is exclusive. Coordinates stay within 0.1–0.9,
	/// so DrawMap never skips these records.
	/// </summary>
	public void AddRandomStats()
	{
		DatabaseConnection db = DatabaseConnection.GetConnection(selectedDB);
		db.AddStatistic (new FishStatistic () {
			FishID = (1 << UnityEngine.Random.Range(0, FishStats.FISH_TYPE_COUNT)),
			Season = 1,
			DayTime = 1,
			Sky = 1,
			Temperature = 1,
			WindSpeed = 1,
			Weight = UnityEngine.Random.Range(500f, 20000f),
			WindRotation = UnityEngine.Random.Range(0f, 360f),
			CoordX = UnityEngine.Random.Range(0.1f, 0.9f),
			CoordY = UnityEngine.Random.Range(0.1f, 0.9f),
			Depth = UnityEngine.Random.Range(1f, 15f),
			Map = "Level_Forest_Lake",
			DateTime = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"),
			Rod = "rod",
			Jig = "jig",
			Bait = "bait",
			Hook = "hook"
		});
	}

	void PopulateMapList()
	{
		MapInformation[] competitionMaps = CompetitionSetup.Instance.GetMaps();

		string[] ids 	= new string[competitionMaps.Length];
		string[] names 	= new string[competitionMaps.Length];

		// Fills parallel arrays, so the row at child index i is bound to ids[i] below.
		for (int i = 0; i < competitionMaps.Length; i++) {
			ids[i] = competitionMaps[i].mapId;
			names[i] = competitionMaps[i].mapName;
		}

		ClearContainer (mapList.transform);
		PopulateContainer (mapList.transform, ids, names);

		for (int i = 0; i < mapList.transform.childCount; i++) {
			Transform child = mapList.transform.GetChild (i);
			if (!child.gameObject.activeSelf)
				break;
			
			Button button = child.GetComponent<Button> ();
			if (button) {
				button.onClick.RemoveAllListeners ();
				// Copying into a local gives each lambda its own id; capturing the shared loop
				// variable i would bind every button to its final value.
				string id = ids [i];
				button.onClick.AddListener (() => { OnMapSelected (id);} );
			}
		}
		mapList.GetComponent<SelectableGroup> ().SubmitFirst ();
	}

	/// <summary>
	/// Builds one row per species caught on the map. Each count comes from the map-wide fishStats,
	/// which OnMapSelected assigns before this runs; for example, "Name\n5 &lt;translated
	/// #PIECES&gt;".
	/// </summary>
	void PopulateSpeciesList(string mapID)
	{
		DatabaseConnection db = DatabaseConnection.GetConnection(selectedDB);
		var results = db.SpeciesFromMap (mapID);

		var ids = new string[results.Count];
		var names = new string[results.Count];

		string pieces = Translate.String("#PIECES");

		for (int i = 0; i < results.Count; i++) {
			ids [i] = "" + results [i].FishID;

			// Parsed back to int so the count predicate compares numbers, not strings.
			int fishID = int.Parse (ids [i]);

			names [i] = string.Format("{0}\n{1} {2}", FishStats.GetFishName ((Fishes)results[i].FishID), fishStats.Count(x => x.FishID == fishID), pieces);
		}


		PopulateContainer (fishesList.transform, ids, names, dualButtonPrefab);

		SelectableGroup group = fishesList.GetComponent<SelectableGroup> ();
		// Indexing children from 0 is valid only because WaitForClear emptied the list a frame
		// earlier; Destroy does not remove children until the frame ends.
		for (int i = 0; i < ids.Length; i++) {
			Transform child = fishesList.transform.GetChild (i);
			if (!child.gameObject.activeSelf)
				break;

			// Select button
			Button button = child.GetComponent<Button> ();
			if (!button)
				continue;

			button.onClick.RemoveAllListeners ();
			string id = ids [i];
			// Listeners run in order: first the species is loaded and drawn, then the row is
			// highlighted.
			button.onClick.AddListener (() => { OnSpeciesSelected (id);} );
			button.onClick.AddListener (() => { group.SelectObject(button);} );

			// Detail button
			Button detailButton = child.GetComponent<ListItemDualButtons>().secondaryButton;
			detailButton.gameObject.SetActive (true);

			detailButton.onClick.RemoveAllListeners ();

			// The detail button opens the catch list, then performs the same selection as the main
			// button so the map and highlight stay consistent.
			detailButton.onClick.AddListener (() => {ShowSpecieDetails(id);} );
			detailButton.onClick.AddListener (() => { OnSpeciesSelected(id);} );
			detailButton.onClick.AddListener (() => { group.SelectObject(button);} );

			Translate.Children (child.gameObject);
		}
	}

	void OnMapSelected(string mapID)
	{
		if (mapID == selectedMapID) {
			return;
		}

		// Also wipes the heat map, so no old species' spots remain over the new map.
		selectedSpeciesID = "empty";
		ClearSpeciesTexture ();
		mapLoader.LoadMapImage (mapID);
		mapLoader2.LoadMapImage (mapID);

		selectedMapID = mapID;

		// A list of all the catches in this map
		DatabaseConnection db = DatabaseConnection.GetConnection(selectedDB);
		// Must be assigned before the coroutine starts, because PopulateSpeciesList counts catches
		// from this query.
		fishStats = db.LoadFromMap(selectedMapID);

		StartCoroutine (WaitForClear(mapID));
		specieLocationImage.material.SetTexture ("_DepthMap", mapLoader.depthImage.mainTexture);
		specieLocationImage.material.EnableKeyword ("_DepthMap");
	}

	/// <summary>
	/// Old rows destroyed by ClearContainer still exist until the end of the frame. Waiting one
	/// frame lets PopulateSpeciesList index the new rows from 0 without hitting stale ones.
	/// </summary>
	IEnumerator WaitForClear(string mapID)
	{
		ClearContainer (fishesList.transform);

		yield return null;

		PopulateSpeciesList (mapID);
		// Added after the species rows, then moved to the top as the first sibling.
		PrependAllButton ();

		fishesListScrollbar.value = 1;
	}

	/// <summary>
	/// "ALL" loads every catch on the map. Any other value must parse as an int, or int.Parse
	/// throws. The sort order does not affect DrawMap, which only counts positions.
	/// </summary>
	void OnSpeciesSelected(string speciesID)
	{
		if (selectedSpeciesID == speciesID) {
			return;
		}

		selectedSpeciesID = speciesID;

		DatabaseConnection db = DatabaseConnection.GetConnection(selectedDB);
		if (speciesID.Equals ("ALL")) {
			// Map all records of catches
			fishStats = db.LoadFromMap (selectedMapID);
		} else {
			int id = int.Parse (speciesID);
			fishStats = db.LoadFromMap (selectedMapID, id)
				.OrderByDescending (x => x.Weight);
		}

		DrawMap (fishStats);
	}

	/// <summary>
	/// Lists every catch of one species on the current map, heaviest first, then slides in the
	/// details panel.
	/// </summary>
	void ShowSpecieDetails(string id)
	{
		showingDetails = true;

		DatabaseConnection db = DatabaseConnection.GetConnection(selectedDB);
		fishStats = db.LoadFromMap (selectedMapID, int.Parse(id)).OrderByDescending(x => x.Weight);

		var ids = new string[fishStats.Count ()];
		var names = new string[fishStats.Count()];
		for (int i = 0; i < fishStats.Count (); i++) {
			ids [i] = "" + fishStats.ElementAt(i).FishID;
			names [i] = string.Format("{0}\n{1}", FishStats.GetFishName((Fishes)fishStats.ElementAt(i).FishID), Formatter.FishWeight(fishStats.ElementAt(i).Weight));
		}

		ClearContainer (fishList.transform);

		// Destroyed rows still count until the frame ends, so new rows start at this offset. With
		// 3 old rows and 5 catches, the new rows are children 3–7, and child 4 maps to
		// ElementAt(1).
		int offset = fishList.transform.childCount;

		PopulateContainer (fishList.transform, ids, names);

		for (int i = offset; i < fishList.transform.childCount; i++) {
			Button button = fishList.transform.GetChild (i).GetComponent<Button> ();
			// Declared inside the loop, so each listener captures its own catch record.
			FishStatistic fish = fishStats.ElementAt(i - offset);
			button.onClick.AddListener (() => { OnDetailsSelected(fish); });
		}

		fishList.GetComponent<SelectableGroup> ().SubmitFirst ();

		ShowDetails (true);
	}

	/// <summary>
	/// Plays the matching animator state and records the state that OnBackButton reads.
	/// </summary>
	public void ShowDetails(bool showDetails)
	{
		showingDetails = showDetails;

		if (showDetails) {
			transitionAnimator.Play ("ShowFishStats");
		} else {
			transitionAnimator.Play ("HideFishStats");
		}
	}

	/// <summary>
	/// Bins catches into a 50×50 grid and tracks the busiest bin. For example, CoordX 0.437 → 21
	/// and CoordY 1.0 → 50, clamped to 49, give index 21 + 50*49 = 2471. Coordinates outside 0–1
	/// are skipped.
	/// </summary>
	void DrawMap (TableQuery<FishStatistic> stats)
	{
		ClearSpeciesTexture ();

		Stopwatch sw = new Stopwatch();
		sw.Start ();

		int mapAccuracy = 50;
		int[] areas = new int[mapAccuracy*mapAccuracy];

		int maxCount = 0;

		foreach (var article in stats) {
			if (article.CoordX < 0 || article.CoordX > 1 || article.CoordY < 0 || article.CoordY > 1)
				continue;

			int arrayX = Mathf.Min((int)(article.CoordX * mapAccuracy), mapAccuracy - 1);
			int arrayY = Mathf.Min((int)(article.CoordY * mapAccuracy), mapAccuracy - 1);

			int at = arrayX + mapAccuracy * arrayY;
			areas [at] += 1;

			if (areas [(arrayX) + mapAccuracy * (arrayY)] > maxCount)
				maxCount = areas [(arrayX) + mapAccuracy * (arrayY)];
		}			

		spotCol.a = 0.1f;
		DrawMethod1 (mapAccuracy, areas, maxCount);

		// SetPixels only changes the CPU copy; Apply uploads it so the image updates.
		specieLocationTexture.Apply ();

		sw.Stop ();
		// Converts stopwatch ticks to milliseconds as ticks * 1000 / Frequency.
		UnityEngine.Debug.Log ("Drew map in " + (1000F * sw.ElapsedTicks / Stopwatch.Frequency) + " milliseconds.");
	}

	/// <summary>
	/// Paints a radial spot per non-empty bin. With a 1024-pixel texture, pixelsPerArea is 20, so a
	/// block of 50×50 pixels starting at the bin's corner is used. Near the right or top edge,
	/// where 2.5 bins would overflow, only a 20×20 block is used.
	/// </summary>
	void DrawMethod1(int mapAccuracy, int[] areas, int maxCount)
	{
		int pixelsPerArea = specieLocationTexture.width / mapAccuracy;
		float extraRange = 2.5f;
		float extraMult = 1f;
		for (int i = 0; i < areas.Length; i++) {
			if (areas [i] == 0)
				continue;

			int arrayX = i % mapAccuracy;
			int arrayY = i / mapAccuracy;

			if (arrayX * pixelsPerArea + pixelsPerArea * extraRange > specieLocationTexture.width ||
				arrayY * pixelsPerArea + pixelsPerArea * extraRange > specieLocationTexture.height) {
				extraMult = 1;
			} else {
				extraMult = extraRange;
			}

			Color[] col = specieLocationTexture.GetPixels (arrayX * pixelsPerArea, arrayY * pixelsPerArea, (int)(pixelsPerArea * extraMult), (int)(pixelsPerArea * extraMult));
			// The falloff radius is always computed from the full 2.5-bin block (25 px in the
			// example), even when the block shrinks at an edge.
			float middle = pixelsPerArea * extraRange / 2;
			float middleSqr = middle * middle;
			// Scales each spot by bin count relative to the busiest bin, which gets 1.
			float opacity = (float)areas [i] / (float)maxCount;
			for (int j = 0; j < col.Length; j++) {

				// GetPixels is row-major, so j / size is the row and j % size the column; the
				// distance is symmetric, so which one is called x does not matter.
				int x = (int)(j / (int)(pixelsPerArea * extraMult) - middle);
				int y = (int)(j % (int)(pixelsPerArea * extraMult) - middle);

				int distSqr = x * x + y * y;

				// Weight falls linearly with squared distance, for example distance 10 gives 1 -
				// 100/625 = 0.84. Colours are added, so overlapping blocks accumulate.
				col [j] += spotCol * opacity * Mathf.Clamp01(1 - distSqr / middleSqr);
			}


			specieLocationTexture.SetPixels (arrayX * pixelsPerArea, arrayY * pixelsPerArea, (int)(pixelsPerArea * extraMult), (int)(pixelsPerArea * extraMult), col);
		}			
	}

	/// <summary>
	/// Alternative renderer: a solid disc per bin, centred on the bin's corner. Its diameter is
	/// count / maxCount × 50 px, truncated; for example, 3 of 12 gives 12 px. Spots that would
	/// cross the texture border are skipped.
	/// </summary>
	void DrawMethod2(int[] areas, int maxCount, int mapAccuracy)
	{
		int pixelsPerArea = 50;

		int mapLength = specieLocationTexture.width;
		float mapPixelsPerArea = mapLength / mapAccuracy;
		for (int i = 0; i < areas.Length; i++) {
			if (areas [i] == 0)
				continue;

			float spotSize = (int)((float)areas [i] / (float)maxCount * pixelsPerArea);

			int arrayX = (int)(mapPixelsPerArea * (i % mapAccuracy) - spotSize / 2);
			int arrayY = (int)(mapPixelsPerArea * (i / mapAccuracy) - spotSize / 2);

			if (arrayX < 0 || arrayY < 0 || arrayX + spotSize >= specieLocationTexture.width || arrayY + spotSize >= specieLocationTexture.width)
				continue;

			Color[] col = specieLocationTexture.GetPixels (arrayX, arrayY, (int)spotSize, (int)spotSize);

			float middle = spotSize / 2;
			for (int j = 0; j < col.Length; j++) {
				int x = (int)(j / spotSize - middle);
				int y = (int)(j % spotSize - middle);

				if (x * x + y * y < middle * middle)
					col [j] += spotCol * spotSize;
			}

			specieLocationTexture.SetPixels (arrayX, arrayY, (int)spotSize, (int)spotSize, col);
		}			
	}

	/// <summary>
	/// Fills the right panel and places a marker inside the ring.
	/// </summary>
	void OnDetailsSelected(FishStatistic fish)
	{
		PopulateRightContainer (fish);

		fishDetailsTitle.text = FishStats.GetFishName ((Fishes)fish.FishID);

		// Place the fish in the ring
		RectTransform ringTransform = singleFishPosition.transform.parent.GetComponent<RectTransform>();
		Rect ringArea = ringTransform.rect;
		float ringSize = ringArea.width < ringArea.height ? ringArea.width : ringArea.height;

		// Maps 0–1 coordinates to ±half of the ring's smaller side around the parent's origin.
		// CoordX 0.75 with a 400-pixel ring gives x = 100.
		singleFishPosition.localPosition = new Vector3((fish.CoordX-0.5f)*ringSize, (fish.CoordY-0.5f)*ringSize, 0);
	}

	/// <summary>
	/// Destroy is deferred, so childCount stays unchanged until the frame ends; WaitForClear and
	/// ShowSpecieDetails depend on that.
	/// </summary>
	void ClearContainer (Transform container)
	{
		if(container.GetComponent<SelectableGroup> ())
			container.GetComponent<SelectableGroup> ().Clear (-1);

		for (int i = 0; i < container.childCount; i++) {
			Destroy (container.GetChild (i).gameObject);
		}
	}

	/// <summary>
	/// Appends one new row per id in array order, adding a SelectableGroup to the container if it
	/// lacks one. Every button's listeners are emptied, so callers must wire them afterwards.
	/// </summary>
	void PopulateContainer (Transform container, string[] ids, string[] titles, GameObject prefab = null)
	{
		SelectableGroup group = container.GetComponent<SelectableGroup> ();

		if (group == null) {
			group = container.gameObject.AddComponent<SelectableGroup> ();
		}

		group.Clear (ids.Length);

		int rowIndex = 0;
		int buttonIndex = 0;
		int i = 0;
		while (i < ids.Length) {
			string itemText = titles [i];
			GameObject clone = GetCellFromPanel (container, rowIndex, prefab).gameObject;
			clone.GetComponent<ListItemButton> ().Label = itemText;
			Button cellButton = clone.GetComponent<Button> ();

			// Clear listeners to avoid any unwanted behaviours
			cellButton.onClick.RemoveAllListeners ();

			group.Add (clone);

			rowIndex++;
			i++;
			buttonIndex++;
		}

		group.Deselect ();
	}

	/// <summary>
	/// Creates the ALL row at the top of the species list. Its detail button is hidden because
	/// ShowSpecieDetails needs a single species id.
	/// </summary>
	void PrependAllButton()
	{
		GameObject clone = Instantiate (dualButtonPrefab);
		clone.GetComponent<ListItemButton>().Label = Translate.String ("#ALL");
		clone.transform.SetParent (fishesList.transform, false);

		clone.transform.SetAsFirstSibling ();

		Translate.Children (clone);

		Button button = clone.GetComponent<Button> ();

		button.onClick.RemoveAllListeners ();
		button.onClick.AddListener (() => { OnSpeciesSelected("ALL");} );
		clone.GetComponent<ListItemDualButtons> ().secondaryButton.gameObject.SetActive (false);

		SelectableGroup group = fishesList.GetComponent<SelectableGroup> ();

		if (group == null) {
			group = fishesList.AddComponent<SelectableGroup> ();
		}
		group.Add (clone);

		fishesList.GetComponent<SelectableGroup>().SubmitObjectSelection(clone);
		// The selection is submitted immediately and then again after the frame finishes
		// rendering.
		StartCoroutine (SubmitSelectionAtEndOfFrame (clone));
	}

	IEnumerator SubmitSelectionAtEndOfFrame(GameObject clone)
	{
		yield return new WaitForEndOfFrame ();
		fishesList.GetComponent<SelectableGroup>().SubmitObjectSelection (clone);
	}

	/// <summary>
	/// Creates a titled section under fishStatList; callers parent detail rows to the returned
	/// object.
	/// </summary>
	GameObject GetDetailSubCategory(string title)
	{
		GameObject cat = Instantiate (subcategoryPrefab);
		cat.transform.SetParent (fishStatList.transform, false);

		cat.GetComponent<LabelWithDetails> ().Title = title;
		return cat;
	}

	void AddDetailsListItem(Transform parent, string title, string content)
	{
		GameObject clone = Instantiate (statDetails);
		clone.transform.SetParent (parent, false);

		LabelWithDetails label = clone.GetComponent<LabelWithDetails> ();
		label.Title = title;
		label.Label = content;
	}

	/// <summary>
	/// Rebuilds the right panel as four sections: date and time, weather with wind, location, and
	/// gear.
	/// </summary>
	void PopulateRightContainer (FishStatistic stats)
	{
		// Clear the container
		for (int i = 0; i < fishStatList.transform.childCount; i++) {
			Destroy (fishStatList.transform.GetChild (i).gameObject);
		}

		Transform clone = GetDetailSubCategory (Translate.String ("#DATE_AND_TIME")).transform;

		AddDetailsListItem (clone, Translate.String ("#TIME"), Formatter.DateTime(stats.DateTime));
		// Season and DayTime index arrays directly, so out-of-range values throw.
		AddDetailsListItem (clone, Translate.String ("#SEASON"), CompetitionSetup.Instance.SEASONS[stats.Season]);
		AddDetailsListItem (clone, Translate.String ("#TIME_OF_DAY"), CompetitionSetup.Instance.DAY_TIME[stats.DayTime]);

		clone = GetDetailSubCategory (Translate.String ("#WEATHER")).transform;

		// The translation key is "#" plus the upper-cased WeatherType member name of Sky.
		AddDetailsListItem (clone, Translate.String ("#CONDITIONS"), Translate.String ("#" + ((WeatherType)stats.Sky).ToString().ToUpper()));
		AddDetailsListItem (clone, Translate.String ("#TEMPERATURE"), Formatter.Temperature(stats.Temperature));

		ListItemWindButton windButton = GetWindIndicator ().GetComponent<ListItemWindButton> ();
		windButton.Title = Translate.String ("#WIND");

		// With feet enabled, Formatter.Distance converts the speed; otherwise it is shown in
		// metres per second with one decimal.
		if (Configure.Instance.DistanceInFeet)
			windButton.Label = string.Format("{0:f0}/s", Formatter.Distance (stats.WindSpeed));
		else
			windButton.Label = string.Format ("{0} m/s", stats.WindSpeed.ToString("F1"));
		
		windButton.Direction = stats.WindRotation;

		// Parented only after configuration, into the weather section created just above.
		windButton.transform.SetParent (clone, false);

		clone = GetDetailSubCategory (Translate.String ("#LOCATION")).transform;

		AddDetailsListItem (clone, Translate.String ("#MAP"), CompetitionSetup.Instance.GetMapByID(stats.Map).mapName);
		AddDetailsListItem (clone, Translate.String ("#COORDINATES"), string.Format("{0:F2},{1:F2}", stats.CoordX, stats.CoordY));
		AddDetailsListItem (clone, Translate.String ("#DEPTH"), Formatter.Distance (stats.Depth));

		clone = GetDetailSubCategory (Translate.String ("#GEAR_USED")).transform;

		AddDetailsListItem (clone, Translate.String ("#ROD"), Translate.String (stats.Rod));
		AddDetailsListItem (clone, Translate.String ("#JIG"), Translate.String (stats.Jig));
		AddDetailsListItem (clone, Translate.String ("#HOOK"), Translate.String (stats.Hook));

		ItemManager.Item jig = ItemManager.Instance.GetItem (stats.Jig);
		// Bait is listed only when the jig's item type is neither 1 nor 8 and a bait name was
		// recorded.
		if (jig.type != 1 && jig.type != 8 && !string.IsNullOrEmpty (stats.Bait)) {
			AddDetailsListItem (clone, Translate.String ("#BAIT"), Translate.String (stats.Bait));
		}
	}

	/// <summary>
	/// With -1, it reuses the first inactive child of fishList. Otherwise it takes the child at
	/// cellIndex if one exists, and creates a new row only when neither case finds one. The row is
	/// always returned active.
	/// </summary>
	GameObject GetCellInFishList(int cellIndex = -1)
	{
		GameObject clone = null;
		if (cellIndex == -1) {
			for (int i = 0; fishList.transform.childCount > i; i++) {
				if (!fishList.transform.GetChild (i).gameObject.activeSelf) {
					clone = fishList.transform.GetChild (i).gameObject;
					break;
				}
			}
		} else if (fishList.transform.childCount > cellIndex) {
			clone = fishList.transform.GetChild (cellIndex).gameObject;
		}

		if (!clone) {
			clone = Instantiate (listObjectPrefab);
			clone.transform.SetParent (fishList.transform, false);
		}

		clone.SetActive (true);

		return clone;
	}

	/// <summary>
	/// Always instantiates a fresh row, using listObjectPrefab when no prefab is given; rows are
	/// never reused here.
	/// </summary>
	Transform GetCellFromPanel (Transform container, int i, GameObject prefab = null)
	{
		GameObject clone;

		if (prefab == null) {
			clone = Instantiate (listObjectPrefab);
		} else {
			clone = Instantiate (prefab);
		}

		clone.transform.SetParent (container, false);

		return clone.transform;
	}

	/// <summary>
	/// Removes the Button so the wind row cannot be clicked, and keeps the latest instance in
	/// windIndicator.
	/// </summary>
	Transform GetWindIndicator()
	{
		GameObject clone = Instantiate (statDetailsWind);
		Destroy (clone.GetComponent<Button> ());

		windIndicator = clone.transform;
		return windIndicator;
	}

	/// <summary>
	/// Sets every pixel to transparent and uploads the result; runs before each redraw and on every
	/// map change.
	/// </summary>
	void ClearSpeciesTexture()
	{
		var col = specieLocationTexture.GetPixels ();
		for (int i = 0; i < col.Length; i++) {
			col [i] = Color.clear;
		}

		specieLocationTexture.SetPixels (col);
		specieLocationTexture.Apply ();
	}

	/// <summary>
	/// While details are shown, Back only closes them; the base behaviour runs only from the main
	/// view.
	/// </summary>
	public override void OnBackButton()
	{
		if (showingDetails) {
			ShowDetails (false);
		} else {
			base.OnBackButton ();
		}
	}
}
