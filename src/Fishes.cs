using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using System.IO;
using NorvaDex;

[System.Flags]
public enum Fishes
{
	NONE = 0,
	EXILE_MARBLED_CATFISH = 1 << 0,
	WEST_PIKE_TRINITY_CARP = 1 << 1,
	WHITE_PORK_TAIL_GUPPY = 1 << 2,
	CANTANKEROUS_BLACK_PIRANHA = 1 << 3,
	MORBID_BLUE_WHITING = 1 << 4,
	JURASSIC_BLACK_CARP = 1 << 5,
	COCO_CHARLIE_MOOTH = 1 << 6,
	BERJERK_BLACK_BUTT = 1 << 7,
	ECCENTRIC_REDTAIL_CATFISH = 1 << 8,
	SQUEEKY_CLEAN_BASS = 1 << 9
}

public class FishStats
{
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
	private const int OPTIMAL_DEPTH_WEIGHT = 11;
	private const int NIGHT_MULTIPLIER = 12;

	public static Fish[] fishContainer;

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
		if (!float.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.CurrentCulture, out result))
		{
			if(!float.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out result))
			{
				if(!float.TryParse(number, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					Debug.LogError ("Failed to parse float from string:"+number);
					return defaultValue;
				}
			}
		}
		return result;
	}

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

			fishNames [type] = Translate.String (separatedString [NAME]);
		}

		reader.Close ();
	}

	public static Fish[] GetFishArray (Fishes fishListMask)
	{
		if (!initialized)
			Initialize ();
		
		List<Fish> fishList = new List<Fish>();
		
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
			fishList.Add(GetFish((Fishes)map.fishList[i]));
		}

		return fishList.ToArray();
	}

	public static Fish GetFish(Fishes type)
	{
		if (!initialized)
			Initialize ();
		
		for(int i = 0; i < FISH_TYPE_COUNT; i++)
			if(type == (Fishes)(1 << i))
				return fishContainer[i];
		
		return null;
	}
	public static int GetFishID(string key)
	{
		if (!initialized)
			Initialize ();
		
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
		
		return "-";
	}
}
