/*
 * Looks sprites up by name from every Sprite under the Resources "Sprites" folder. The folder is
 * loaded once, on the first lookup.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentSprites {

	private static bool initialized = false;

	private static Dictionary<string, Sprite> dict = null;
	public static Sprite GetSprite(string name) {
		if (!initialized) {
			Init();
		}

		// An unknown name logs a message and returns null. Callers must handle a missing sprite.
		if (dict.ContainsKey(name)) {
			return dict[name];
		}
		else {
			Debug.Log("No Sprite with name " + name);
			return null;
		}
	}

	private static void Init() {
		initialized = true;
		dict = new Dictionary<string, Sprite>();
		var list = Resources.LoadAll<Sprite>("Sprites");
		var names = new string[list.Length];
		for (int i = 0; i < list.Length; i++)
		{
			names[i] = list[i].name;
			// If two sprites share a name, the one loaded later replaces the earlier one.
			dict[names[i]] = list[i];
		}
	}
}
