/*
 * Loads fish species data from the FishData text resource into Fish objects and translated names,
 * and answers lookups by species bit, bit mask, key or map. Each data row is comma separated, and
 * its ID becomes the bit position of its Fishes value, so row ID 10 maps to 1024. Lookups index
 * fishContainer and fishNames by that bit position, which relies on the rows being listed in ID
 * order starting at 0. Initialize runs lazily on the first lookup and registers TranslateNames, so
 * names follow language changes.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.IO;
using NorvaDex;

/// <summary>
/// Fish species as single-bit values, so several species combine into one integer mask with bitwise
/// OR.
/// </summary>
public enum Fishes
{
    Asp = 1,
    Bream = 2,
    Brook_Trout = 4,
    Brown_Trout = 8,
    Burbot = 16,
    Chub = 32,
    Crucian_Carp = 64,
    Eel = 128,
    Ide = 256,
    Perch = 512,
    Pike = 1024,
    Prussian_Carp = 2048,
    Rainbow_Trout = 4096,
    Roach = 8192,
    Rudd = 16384,
    Salmon = 32768,
    Tench = 65536,
    Zander = 131072,
    Ruffe = 262144,
    White_Fish = 524288,
    Bluegill = 1048576,
    Crappie = 2097152,
    Flounder = 4194304,
    Smelt = 8388608,
    Catfish = 16777216,
    Sturgeon = 33554432,
    Largemouth_Bass = 67108864,
    Smallmouth_Bass = 134217728,
    /// <summary>
    /// Barracuda is bit 28 (2^28), so all 29 species fit in a 32-bit int; for example, Asp | Pike =
    /// 1 | 1024 = 1025.
    /// </summary>
    Barracuda = 268435456
}

public class FishStats
{
	/// <summary>
	/// Column positions within a FishData row. The first line of the file is a header and is
	/// skipped.
	/// </summary>
	private const int ID = 0;
	private const int NAME = 1;

	private const int MIN_DEPTH = 2;
	private const int PREF_DEPTH = 3;
	private const int MAX_DEPTH = 4;

	private const int MIN_SIZE = 5;
	private const int MAX_SIZE = 6;
	private const int WEIGHT = 7;
	private const int MIN_SIZE_JITTER = 8;
	private const int MAX_SIZE_JITTER = 9;

	private const int MAX_CATCH_CHANCE = 10;
	/// <summary>
	/// Column 7 becomes the Fish's defaultWeight, and column 11 becomes its weightAtPrefDepth.
	/// </summary>
	private const int OPTIMAL_DEPTH_WEIGHT = 11;
	private const int NIGHT_MULTIPLIER = 12;

	public static Fish[] fishContainer;

	/// <summary>
	/// Counts the Fishes members, 29, which also bounds the bit positions that lookups scan.
	/// </summary>
	public static int FISH_TYPE_COUNT = System.Enum.GetNames(typeof(Fishes)).Length;

	private static bool initialized = false;

	public static string[] fishNames;

	public static void Initialize(){
		if (initialized)
			return;

		Configure.Instance.onLanguageChanged += TranslateNames;
		TranslateNames ();

		initialized = true;
		TextAsset textFile = (TextAsset)Resources.Load("FishData");
		StringReader reader = new StringReader(textFile.text);
		List<Fish> fishes = new List<Fish>();
		
		string line = reader.ReadLine(); // Skip the info line
		while ((line = reader.ReadLine()) != null)
		{
			string[] separatedString = line.Split (',');
			int type = int.Parse (separatedString[ID]);

			float sizeMin = ParseFloat(separatedString[MIN_SIZE]);
			float sizeMax = ParseFloat(separatedString[MAX_SIZE]);
			float sizeMinJit = ParseFloat(separatedString[MIN_SIZE_JITTER]);
			float sizeMaxJit = ParseFloat(separatedString[MAX_SIZE_JITTER]);

			float weight = ParseFloat(separatedString[WEIGHT]);
			float weightAtDepth = ParseFloat(separatedString[OPTIMAL_DEPTH_WEIGHT]);

			Fish.Size size = new Fish.Size(sizeMin, sizeMax, sizeMinJit, sizeMaxJit, weight, weightAtDepth);

			float depthMin = ParseFloat(separatedString[MIN_DEPTH]);
			float depthOpt = ParseFloat(separatedString[PREF_DEPTH]);
			float depthMax = ParseFloat(separatedString[MAX_DEPTH]);

			Fish.Depth depth = new Fish.Depth(depthMin, depthOpt, depthMax);

			float nightMultiplier = ParseFloat(separatedString[NIGHT_MULTIPLIER]);

			// For example, ID 0 gives 1 (Asp) and ID 28 gives 268435456 (Barracuda).
			Fishes fishType = (Fishes)(1 << type);			
			string fishName = separatedString [NAME];

			Fish fish = new Fish(fishType, fishName, depth, size, ParseFloat(separatedString[MAX_CATCH_CHANCE]), nightMultiplier);
			fishes.Add(fish);
		}
		
		reader.Close();
		
		fishContainer = fishes.ToArray();
	}

	private static float ParseFloat(string number, float defaultValue = -1f)
	{
		float result = -1f;
		// Tries the invariant culture first, then en-US. If both fail, the error is logged and
		// defaultValue (-1 unless given) is returned, so a bad cell becomes -1 instead of
		// throwing.
		if (!float.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out result))
		{
			if(!float.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
			{
				Debug.LogError ("Failed to parse float from string:"+number);
				return defaultValue;
			}
		}
		return result;
	}

	/// <summary>
	/// Clears the flag so that the next Initialize parses FishData again.
	/// </summary>
	public static void Refresh(){
		initialized = false;
		Initialize ();
	}

	public static void TranslateNames(){
		fishNames = new string[FISH_TYPE_COUNT];

		TextAsset textFile = (TextAsset)Resources.Load("FishData");
		StringReader reader = new StringReader(textFile.text);
		
		string line = reader.ReadLine(); // Skip the info line
		while ((line = reader.ReadLine()) != null)
		{
			string[] separatedString = line.Split (',');
			int type = int.Parse (separatedString[ID]);

			// fishNames is indexed by row ID, so every ID must lie in 0..28.
			fishNames [type] = Translate.String (separatedString [NAME]);
		}

		reader.Close ();
	}

	public static Fish[] GetFishArray (Fishes fishListMask)
	{
		if (!initialized)
			Initialize ();
		
		List<Fish> fishList = new List<Fish>();
		
		// For example, mask 1025 has bits 0 and 10 set, so the result is fishContainer[0] and
		// fishContainer[10].
		for(int i = 0; i < FISH_TYPE_COUNT; i++)
			if(((1 << i) & (int)fishListMask) != 0)
				fishList.Add(fishContainer[i]);
		
		return fishList.ToArray();
	}

	public static Fish[] GetFishArray (string mapID)
	{
		if (!initialized)
			Initialize ();

		List<Fish> fishList = new List<Fish>();

		MapInformation map = CompetitionSetup.Instance.GetMapByID(mapID);

		for (int i = 0; i < map.fishList.Length; i++) {
			// Map entries are cast straight to Fishes, so they must be single-bit species values.
			// Any other value makes GetFish return null, and that null is added to the list.
			fishList.Add(GetFish((Fishes)map.fishList[i]));
		}

		return fishList.ToArray();
	}

	public static Fish GetFish(Fishes type)
	{
		if (!initialized)
			Initialize ();
		
		// Matches only a single-bit value, so a combined mask such as 1025 returns null.
		for(int i = 0; i < FISH_TYPE_COUNT; i++)
			if(type == (Fishes)(1 << i))
				return fishContainer[i];
		
		return null;
	}
	public static int GetFishID(string key)
	{
		if (!initialized)
			Initialize ();
		
		// Returns the species bit value, not the row ID: the row with ID 10 yields 1024. An
		// unknown key yields -1.
		for(int i = 0; i < fishContainer.Length; i++)
			if(fishContainer[i].Key == key)
				return (int)fishContainer[i].FishType;
		
		return -1;
	}
	public static string GetFishName(Fishes type)
	{
		if (!initialized)
			Initialize ();
		
		for(int i = 0; i < FISH_TYPE_COUNT; i++)
			if(type == (Fishes)(1 << i))
				return fishContainer[i].Name;
		
		// Values that are not a single species bit get "-" instead of a name.
		return "-";
	}
}
