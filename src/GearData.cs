/*
 * Builds a lazily created table of store items from the ShopData text resource, keyed by the first
 * column of each comma-separated row. Each item gets a translated name, a price, a consumable
 * flag, an index parsed from the key's suffix and a feature list. For some item types the features
 * are not text but fish bit positions, ranked by ItemManager's multiplier for the item. The table
 * is rebuilt on every language change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorvaDex;

public class GearData
{
	//
	// INDEX NUMBERS
	//
	public const int ID = 0;
	/// <summary>
	/// Column positions in a ShopData row, with ID at column 0. Features run from column 4 to the
	/// end of the row.
	/// </summary>
	public const int PRICE = 1;
	public const int PRICE_ON_ANDROID = 2;
	public const int CONSUMABLE = 3;
	public const int FIRST_FEATURE = 4;

	public struct StoreItem {
		public bool consumable;
		public int price;
		public int index;
		public string name;
		public string[] features;

		public StoreItem (int index, string name, int price, bool consumable, string[] features) {
			this.index = index;
			this.name = name;
			this.price = price;
			this.consumable = consumable;
			this.features = features;
		}
	}

	private static GearData instance;

	private Dictionary<string, StoreItem> dictionary;

	private static void Initialize () {
		instance = new GearData ();
		instance.Init ();
		Configure.Instance.onLanguageChanged += instance.Init;
	}

	private void Init () {
		TextAsset textFile = (TextAsset)Resources.Load("ShopData");
		System.IO.StringReader reader = new System.IO.StringReader(textFile.text);

		if (dictionary == null)
			dictionary = new Dictionary<string, StoreItem>();
		else
			dictionary.Clear ();

		string line = reader.ReadLine(); // Skip the first line (info)
		while ((line = reader.ReadLine()) != null)
		{
			string[] separatedString = line.Split (',');

			// Rows whose first column is empty are skipped.
			if (string.IsNullOrEmpty (separatedString [0]))
				continue;

			string key = separatedString [0];

			// Set name and object state from words.xml
			string name = Translate.String(key);
			// The price is read from column 2.
			int price = int.Parse(separatedString[2]);
			int index = ItemIndex(key);
			bool consumable = bool.Parse(separatedString[3]);
			List<string> features = new List<string>();

			int type = ItemManager.Instance.GetItemType(key);
			// For jigs, for type 7 items other than #HOOK_1, and for types 3 and 4, each pass
			// rebuilds the same ranked list. Other types collect their non-empty columns,
			// translated. A row with no columns after column 3 gets no features.
			for (int i = FIRST_FEATURE; i < separatedString.Length; i++) {
				if(ItemManager.IsJig(type)) {
					features = FetchMultiplierItemFeatures (key, features);
				} else if (type == 7 && !key.Equals ("#HOOK_1")) {
					features = FetchMultiplierItemFeatures (key, features);
				} else if (type == 4 || type == 3) {
					features = FetchMultiplierItemFeatures (key, features);
				} else if (!string.IsNullOrEmpty (separatedString [i]))
					features.Add (Translate.String (separatedString [i]));
			}
			// A duplicate key throws from Dictionary.Add.
			dictionary.Add (separatedString [0], new StoreItem (index, name, price, consumable, features.ToArray ()));
		}

	}

	private int ItemIndex (string id)
	{
		// For example, "#ROD_3" yields 3. A key whose last underscore-separated part is not an
		// integer yields -1.
		string[] param = id.Split ('_');
		int value = 0;
		bool success = int.TryParse (param [param.Length - 1], out value);
		if (success)
			return value;
		else
			return -1;
	}

	private static List<string> FetchMultiplierItemFeatures (string key, List<string> features)
	{
		ItemManager.Item item = ItemManager.Instance.GetItem (key);

		if (item == null)
			// Return empty list
			return new List<string> ();

		int[] source = new int[FishStats.FISH_TYPE_COUNT];

		// -1 is initial value, marked "not placed in the source collection yet"
		for (int i = 0; i < source.Length; i++) {
			source [i] = -1;
		}

		// Insertion-sorts bit positions by multiplier, highest first, and ties keep the lower
		// position first. With multipliers 0.5, 0.9 and 0.7 for bits 0, 1 and 2, source becomes 1,
		// 2, 0.
		for (int outer = 0; outer < source.Length; outer++) {
			float outerValue = ItemManager.Instance.GetItemMultiplier (item, (Fishes)(1 << outer));
			for(int inner = 0; inner < source.Length; inner++) {
				if(source[inner] == -1){
					source[inner] = outer;
					break;
				}
				float innerValue = ItemManager.Instance.GetItemMultiplier(item, (Fishes)(1 << source[inner]));
				if (innerValue < outerValue) {
					for (int pos = source.Length - 1; pos > inner; pos--){
						if (pos - 1 < 0)
							continue;
						source[pos] = source [pos - 1];
					}
					source [inner] = outer;
					break;
				}
			}
		}

		features.Clear ();
		// Replaces the contents of the caller's list with the bit positions as strings.
		for (int i = 0; i < FishStats.FISH_TYPE_COUNT; i++)
			features.Add (source[i].ToString());

		return features;
	}

	public static StoreItem GetItem (string key) {
		if (instance == null)
			Initialize ();

		// An unknown key returns a placeholder StoreItem whose name reports the key, with price 0
		// and null features.
		if (instance.dictionary.ContainsKey (key))
			return instance.dictionary [key];
		else
			return new StoreItem{ name = string.Format("Invalid key {0}", key) };
	}
}
