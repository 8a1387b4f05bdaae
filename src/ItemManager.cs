/*
 * Loads the item catalogue from the "ItemData" text resource into one lazily created shared
 * instance and answers lookups by id string or by type and index. ReadData parses each CSV row
 * into an Item, deriving its type from the id prefix, its index from the trailing number, and its
 * sprite name and prefab path from both, then groups items by type and counts them. The type
 * constants are used everywhere as dictionary keys and as positions in the sprite-prefix array, so
 * their values and that array's order must stay in step. Lookups fall back to placeholder strings,
 * empty Items or per-type default items when nothing matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemManager {

	/// <summary>
	/// One catalogue row: type and index come from the id, and details holds the row's remaining
	/// non-empty columns in order.
	/// </summary>
	public class Item {
		public int type; 
		public int index;
		public string id;
		public string prefabPath;
		public string sprite;
		public string[] details;
		public Item () {} 
		public override string ToString () {
			return string.Format ("id({0}): type({1}), index({2}), {3}", id, type, index, NorvaDex.Translate.String(id));
		}

		/// <summary>
		/// Exact, case-sensitive match against the parsed detail columns.
		/// </summary>
		public bool HasDetail(string detail) {
			for (int i = 0; i < details.Length; i++) {
				if(details[i] == detail) {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Indices of the items used as starting gear and as fallbacks in GetDefaultItem.
	/// </summary>
	public const int DEFAULT_ROD = 3;
	public const int DEFAULT_MORMUSHKA = 1;
	public const int DEFAULT_BALANCED = 1;
	public const int DEFAULT_DRILL = 1;
	public const int DEFAULT_HOOK = 1;

	/// <summary>
	/// Type ids double as keys of the items dictionary and as positions in the sprites array, so
	/// mormushka (0) maps to "mormyshka_" and spinner (9) to "spinner_".
	/// </summary>
	public const int JIG_MORMUSHKA = 0;
	public const int JIG_BALANCE = 1;
	public const int JIG_VERTICAL = 2;
	public const int BAIT = 3; 
	public const int LURE = 4;
	public const int DRILL = 5;
	public const int ROD = 6;
	public const int HOOK = 7;
	public const int JIG_SPOON = 8;
	public const int JIG_SPINNER = 9;

	
	/// <summary>
	/// Base change times, later scaled by the rod's seconds per revolution in ItemChangeTime.
	/// </summary>
	private const float CHANGE_TIME_BALANCED = 7f, CHANGE_TIME_MORMUSHKA = 4f, CHANGE_TIME_VERTICAL = 6f, CHANGE_TIME_SPOON = 6f,
		CHANGE_TIME_SPINNER = 6f, CHANGE_TIME_BAIT = 2f, CHANGE_TIME_LURE = 1f, CHANGE_TIME_HOOK = 2f, CHANGE_TIME_ROD = 3f;

	public int AmountOfBalanceJigs {get; private set;}
	public int AmountOfMormushkaJigs {get; private set;}
	public int AmountOfVerticalJigs {get; private set;}
	public int AmountOfSpinnerJigs {get; private set;}
	public int AmountOfSpoonJigs { get; private set; }
	public int AmountOfDrills { get; private set; }
	public int AmountOfRods {get; private set;}
	public int AmountOfBaits {get; private set;}
	public int AmountOfLures {get; private set;}
	public int AmountOfHooks {get; private set;}

	//SPRITES
	string[] sprites = { "mormyshka_", "balanced_", "vertical_", "bait_", "lure_", "drill_", "rod_" , "hook_", "spoon_" , "spinner_"};

	// CTORS
	private ItemManager() {
		// The constructor parses the whole catalogue at once, so the first access to Instance pays
		// the loading cost.
		ReadData();
	}

	public static bool IsJig(Item item) {
		return IsJig(item.type);
	}

	public static bool IsJig(int itemType) {
		return itemType == JIG_BALANCE || itemType == JIG_MORMUSHKA || itemType == JIG_VERTICAL || itemType == JIG_SPOON || itemType == JIG_SPINNER;
	}

	/// <summary>
	/// Maps a type id to its translated group label; HOOK and every other type listed get a label,
	/// while unknown ids get an empty string.
	/// </summary>
	public static string GetItemGroupName(int groupID) {
		switch (groupID) {
		case JIG_BALANCE:
			return NorvaDex.Translate.String("#BALANCED");
		case JIG_MORMUSHKA:
			return NorvaDex.Translate.String("#MOR_BAL");
		case JIG_VERTICAL:
			return NorvaDex.Translate.String("#VERTICAL");
		case JIG_SPINNER:
			return NorvaDex.Translate.String("#SPINNER");
		case JIG_SPOON:
			return NorvaDex.Translate.String("#SPOON");
		case HOOK:
			return NorvaDex.Translate.String("#HOOKS");
		case BAIT:
			return NorvaDex.Translate.String("#GEAR_BAITS");
		case LURE:
			return NorvaDex.Translate.String("#GEAR_LURES");
		case DRILL:
			return NorvaDex.Translate.String("#GEAR_DRILLS");
		case ROD:
			return NorvaDex.Translate.String("#GEAR_RODS");
		default:
			return string.Empty;
		}
	}

	public static bool IsConsumable(int itemType) {
		return itemType == LURE ||  itemType == BAIT;
	}

	/// <summary>
	/// The flag, rather than a null check, decides creation, so the instance is built at most once.
	/// </summary>
	static bool initialized = false;
	static ItemManager instance = null;
	public static ItemManager Instance {
		get {
			if(!initialized){
				initialized = true;
				instance = new ItemManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Items grouped by type id; each list keeps the row order of the data file.
	/// </summary>
	private Dictionary<int, List<Item>> items;

	private void ReadData() {
		AmountOfBalanceJigs = 0;
		AmountOfMormushkaJigs = 0;
		AmountOfVerticalJigs = 0;
		AmountOfDrills = 0;
		AmountOfLures = 0;
		AmountOfBaits = 0;
		AmountOfRods = 0;
		AmountOfHooks = 0;

		// Loads the catalogue text from a Resources folder; each data row is
		// "id,detail,detail,..." after a header line.
		TextAsset textAsset = Resources.Load("ItemData") as TextAsset;
		System.IO.StringReader reader = new System.IO.StringReader(textAsset.text);
		items = new Dictionary<int, List<Item>>();

		//Parse headers
		string line = reader.ReadLine();

		// The first ReadLine above consumes the header, so this loop starts at the first data row.
		while ((line = reader.ReadLine()) != null) {

			string[] splittedLine = line.Split(new char[]{','});

			// Rows with an empty first column, such as blank lines, are skipped.
			if(string.IsNullOrEmpty(splittedLine[0])) {
				continue;
			}

			Item item = new Item();
			item.id = splittedLine[0];
			item.type = GetItemType(item.id);
			item.index = ItemIndex(item.id);

			// For example id "#JIG_BAL_3" gives type 1 and index 3, so the sprite becomes
			// "balanced_3".
			string path = sprites[item.type] + item.index;
			item.sprite = path;

			//Details
			List<string> listD = new List<string>();
			// Empty columns are dropped, so a detail's position counts only non-empty columns
			// after the id.
			for (int i = 1; i < splittedLine.Length; i++) {
				if(string.IsNullOrEmpty(splittedLine[i])) {
					continue;
				}
				listD.Add (splittedLine[i]);
			}
			item.details = listD.ToArray();

			// Rods and drills share one folder per type, so the first detail supplies the prefab
			// name, e.g. "Prefabs/Rods/" plus that name.
			if(item.type == ROD || item.type == DRILL) {
				if(item.details.Length > 0) {
					item.prefabPath = ItemPath(item.type, item.index) + item.details[0];
				} else {
					item.prefabPath = ItemPath(item.type, item.index);
				}
			} else {
				item.prefabPath = ItemPath(item.type, item.index);
			}

			//Init list if not
			if(!items.ContainsKey(item.type)) {
				items.Add (item.type, new List<Item>());
			}

			items[item.type].Add (item);
			//set amount
			switch (item.type) {
			case JIG_BALANCE:
				AmountOfBalanceJigs++;
				break;
			case JIG_MORMUSHKA:
				AmountOfMormushkaJigs++;
				break;
			case JIG_VERTICAL:
				AmountOfVerticalJigs++;
				break;
			case JIG_SPOON:
				AmountOfSpoonJigs++;
				break;
			case JIG_SPINNER:
				AmountOfSpinnerJigs++;
				break;
			case DRILL:
				AmountOfDrills++;
				break;
			case LURE:
				AmountOfLures++;
				break;
			case BAIT:
				AmountOfBaits++;
				break;
			case ROD:
				AmountOfRods++;
				break;
			case HOOK:
				AmountOfHooks++;
				break;
			default:
				break;
			}

		}
	}

	/// <summary>
	/// Linear scan of the type's list; the two returned strings mark an unknown type and a missing
	/// index so they stand out in logs.
	/// </summary>
	public string GetItemPath(int type, int index) {
		if(!items.ContainsKey(type)) {
			return "_UNKNOWN_ITEM(" + type + "," + index + ")";
		}
		List<Item> l = items[type];
		for (int i = 0; i < l.Count; i++) {
			if(l[i].type == type && l[i].index == index) {
				return l[i].prefabPath;
			}
		}

		return "_DIDN'T_FIND(" + type + "," + index + ")"; 
	}

	public string GetItemID(int type, int index) {
		if(!items.ContainsKey(type)) {
			return string.Empty;
		}
		List<Item> l = items[type];
		for (int i = 0; i < l.Count; i++) {
			if(l[i].type == type && l[i].index == index) {
				return l[i].id;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Prefix order matters only when one prefix begins another; an unmatched id yields -1.
	/// </summary>
	public int GetItemType(string key) {
		if(key.StartsWith ("#JIG_MOR")) {
			return JIG_MORMUSHKA;
		} else 	if(key.StartsWith ("#JIG_BAL")) {
			return JIG_BALANCE;
		} else 	if(key.StartsWith ("#JIG_VER")) {
			return JIG_VERTICAL;
		} else 	if(key.StartsWith ("#JIG_SPOON")) {
				return JIG_SPOON;
		} else 	if(key.StartsWith ("#JIG_SPINNER")) {
				return JIG_SPINNER;
		} else 	if(key.StartsWith ("#BAIT")) {
			return BAIT;
		} else 	if(key.StartsWith ("#LURE")) {
			return LURE;
		} else if(key.StartsWith ("#DRILL")) {
			return DRILL;
		} else if(key.StartsWith ("#ROD")) {
			return ROD;
		} else if(key.StartsWith ("#HOOK")) {
			return HOOK;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Searches type lists 0 through 9 in order and returns the first item whose id matches
	/// exactly; a null or empty key falls straight to the warning.
	/// </summary>
	public Item GetItem(string key) {
		if(!string.IsNullOrEmpty(key)) {
			for (int i = 0; i <= JIG_SPINNER; i++) {
				if(items.ContainsKey(i)) {
					List<Item> l = items[i];
					for (int j = 0; j < l.Count; j++) {
						if(l[j].id.Equals(key)) {
							return l[j];
						}
					}
				}
			}
		}

		Debug.LogWarning ("Didn't find item with key:" + key);
		return null;
	}

	/// <summary>
	/// Returns at most the first five items of a type; with five or more it returns a new sub-list,
	/// otherwise the stored list itself.
	/// </summary>
	public List<Item> GetItemList(int type) {
		if(items.ContainsKey(type)) {
			if(items[type].Count >= 5) {
				return items[type].GetRange(0, 5);
			} else {
				return items[type];
			}
		}
		Debug.LogWarning ("No items of type " + type);
		return new List<Item> ();
	}

	/// <summary>
	/// An unknown type yields a blank Item with null fields; a known type without that index falls
	/// back to GetDefaultItem.
	/// </summary>
	public Item GetItem(int type, int index) {

		if(!items.ContainsKey(type)) {
			Debug.LogWarning ("Didn't find item type:" + type);
			return new Item();
		}

		List<Item> l = items[type];
		for (int i = 0; i < l.Count; i++) {
			if(l[i].type == type && l[i].index == index) {
				return l[i];
			}
		}

		return GetDefaultItem(type);
	}

	/// <summary>
	/// Every jig type falls back to the default mormushka, drills, hooks and rods to their DEFAULT_
	/// indices; bait and lure have no default and end in the error and null.
	/// </summary>
	public Item GetDefaultItem(int type) {
		if(!items.ContainsKey(type)) {
			Debug.LogWarning ("Didn't find type;" + type);
			return new Item();
		}

		List<Item> l = items[type];

		if (IsJig (type) && items.ContainsKey (JIG_MORMUSHKA)) { 
			List<Item> mors = items [JIG_MORMUSHKA];
			for (int i = 0; i < mors.Count; i++) {
				if (mors [i].index == DEFAULT_MORMUSHKA) {
					return mors [i];
				}
			}
		}
		
		for (int i = 0; i < l.Count; i++) {
			switch (type) {
			case DRILL:
				if(l[i].index == DEFAULT_DRILL) {
					return l[i];
				}
				break;
			case HOOK:
				if(l[i].index == DEFAULT_HOOK) {
					return l[i];
				}
				break;
			case ROD:
				if(l[i].index == DEFAULT_ROD) {
					return l[i];
				}
				break;
			default:
				break;
			}
		}

		Debug.LogError("Couldn't find default item type " + type);
		return null;
	}

	/// <summary>
	/// Takes the text after the last underscore: "#HOOK_12" gives 12, while an id whose last
	/// segment isn't a number gives -1.
	/// </summary>
	private int ItemIndex(string id) {
		string[] args = id.Split(new char[]{'_'});
		int result = 0;
		bool success = int.TryParse(args[args.Length - 1], out result);
		if(success) {
			return result;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// Returns an empty string for an unknown type or a bait index outside 1 to 10.
	/// </summary>
	private string ItemPath(int type, int index) {
		string path = string.Empty;
		
		switch (type) {
		case JIG_BALANCE:
			path = "Jigs/Balanced/balanced" + index;
			break;
		case JIG_MORMUSHKA:
			path = "Jigs/MormyshkaBalanced/MorBal" + index;
			break;
		case JIG_VERTICAL:
			path = "Jigs/Vertical/Vertical" + index;
			break;
		case JIG_SPOON:
			path = "Jigs/Spoons/Spoon" + index;
			break;

		case JIG_SPINNER:
			// Spinner prefab names carry a "_1" suffix after the index.
			path = "Jigs/Spinners/Spinner" + index + "_1";
			break;
		case BAIT:

			switch (index) {
			case 1:
				path = "Prefabs/Baits/FlyLarvae";
				break;
			case 2:
				path = "Prefabs/Baits/FlyLarvaeBlue";
				break;
			case 3:
				path = "Prefabs/Baits/FlyLarvaeYellow";
				break;
			case 4:
				path = "Prefabs/Baits/FlyLarvaeOrange";
				break;
			case 5:
				path = "Prefabs/Baits/FlyLarvaeGreen";
				break;
			case 6:
				path = "Prefabs/Baits/DroneFly_Larvae";
				break;
			case 7:
				path = "Prefabs/Baits/Shrimp";
				break;
			case 8:
				path = "Prefabs/Baits/BaitFish";
				break;
			case 9:
				path = "Prefabs/Baits/DoughBall";
				break;
			case 10:
				path = "Prefabs/Baits/ChironomidaeLarvae";
				break;
			}

			break;

		case LURE:
			path = "Prefabs/Lure";
			break;

		// Drill and rod paths are folders only; ReadData appends the prefab name from the first
		// detail.
		case DRILL:
			path = "Prefabs/Equipment/";
			break;
		case ROD:
			path = "Prefabs/Rods/";
			break;
		case HOOK:
			path = "Prefabs/Hooks/Hook" + index;
			break;
		default:
			break;
		}

		return path;
	}

	/// <summary>
	/// Turns the fish flag into its bit position and reads the detail at that position as a
	/// multiplier, e.g. a fishType of 4 reads details[2].
	/// </summary>
	public float GetItemMultiplier(Item item, Fishes fishType) {

		float mult = 1f;

		int arrIndex = 0;
		// Counts shifts until 1 << arrIndex equals the flag value.
		while(((1 << arrIndex) != ((int)fishType))) {
			arrIndex++;
		}

		// A missing item or detail list gives a neutral multiplier of 1.
		if(item == null || item.details == null) {
			return 1f;
		}

		if(item.details.Length <= arrIndex) {
			Debug.LogWarning ("Item: " + item + " Fish Index: " + arrIndex + " details length " + item.details.Length);
		} else {
			// Invariant culture parses "1.5" regardless of device locale; the second attempt uses
			// the current culture. If both fail, TryParse leaves mult at 0.
			if(!float.TryParse (item.details[arrIndex], System.Globalization.NumberStyles.Float,
                   System.Globalization.CultureInfo.InvariantCulture, out mult)) {
				if(!float.TryParse (item.details[arrIndex], out mult)) {
					Debug.LogWarning ("Error: Float parse failed: " + item.details[arrIndex]);
				}
			}
		} 

		return mult;
	}

	/// <summary>
	/// Scales each type's base time by seconds per rod revolution; with 2 revolutions per second,
	/// balanced gives 7 * 0.5 = 3.5 and mormushka gives 2, raised to 2.75 by the clamp.
	/// </summary>
	public static float ItemChangeTime(int itemType) {
		float result = 1f;
		float secCast = 1f;
		// Without a rod instance the base times are used unscaled.
		if (FishingRod.Instance != null) {
			secCast = 1f / FishingRod.Instance.revolutionsPerSecond;
		}

		switch (itemType) {
		case JIG_MORMUSHKA:
			result = CHANGE_TIME_MORMUSHKA * secCast;
			break;
		case JIG_BALANCE:
			result = CHANGE_TIME_BALANCED * secCast;
			break;
		case JIG_VERTICAL:
			result = CHANGE_TIME_VERTICAL * secCast;
			break;
		case JIG_SPOON:
			result = CHANGE_TIME_SPOON * secCast;
			break;
		case JIG_SPINNER:
			result = CHANGE_TIME_SPINNER * secCast;
			break;
		case BAIT:
			result = CHANGE_TIME_BAIT  * secCast;
			break;
		case HOOK:
			result = CHANGE_TIME_HOOK * secCast;
			break;
		case LURE:
			result = CHANGE_TIME_LURE * secCast;
			break;
		case  ROD:
			// Rod change time is not scaled by the rod's speed.
			result = CHANGE_TIME_ROD;
			break;
		default:
			result = CHANGE_TIME_MORMUSHKA * secCast;
			break;
		} 

		// Sets a floor of 2.75 seconds on every result, including the rod's 3.
		result = Mathf.Clamp(result, 2.75f, float.MaxValue);


		return result;
	}
}
