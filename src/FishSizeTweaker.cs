/*
 * This shows the stats of one fish type. Generate copies a Fish's depth, size and weight stats
 * into inspector fields and spawns four ragdoll copies stacked vertically: the smallest, the
 * default, the biggest and one at a compare weight. Refresh applies edited sizes to those copies.
 * GetCSVString exports the fields as a CSV row, and CompareTo sorts tweakers by fish type.
 */
using UnityEngine;

public class FishSizeTweaker : MonoBehaviour, System.IComparable<FishSizeTweaker> {
	[HideInInspector]
	public GameObject minFish;
	[HideInInspector]
	public GameObject normalFish;
	[HideInInspector]
	public GameObject maxFish;
	[HideInInspector]
	public GameObject compareFish;

	private Fish myFish;

	[ReadOnlyAttribute]
	public Fishes myType;
	public float minDepth;
	public float preferredDepth;
	public float weightAtPreferredDepth;
	public float maxDepth;
	public float catchPercentAtPreferredDepth;
	public float nightMultiplier;
	[Space(10f)]
	public float weightAtScale1;
	public float minSize;
	public float minSizeVariance;
	[SerializeField]
	[ReadOnlyAttribute]
	private float minWeight;
	public float maxSize;
	public float maxSizeVariance;
	[SerializeField]
	[ReadOnlyAttribute]
	private float maxWeight;

	private string key;

	/// <summary>
	/// Generate must run before Refresh, which uses myFish and the spawned copies. The copies sit
	/// at local y 10, 5, 0 and -10 so they don't overlap.
	/// </summary>
	public void Generate(Fish myFish, float compareWeight) {
		this.myFish = myFish;

		SetStats(myFish);

		minFish = Instantiate(Resources.Load("Prefabs/FishRagdolls/" + myType.ToString() + "_ragdoll")) as GameObject;
		minFish.name = "Smallest";
		minFish.transform.parent = transform;
		// The extreme sizes include the variance: minSize 0.6 with variance 0.1 gives scale 0.5,
		// and maxSize 2 with variance 0.3 gives 2.3.
		minFish.transform.localScale = Vector3.one * (minSize - minSizeVariance);
		minWeight = myFish.Weight(minSize - minSizeVariance);
		myFish.Scale(minWeight);
		minFish.transform.localPosition = Vector3.up * 10f;

		normalFish = Instantiate(Resources.Load("Prefabs/FishRagdolls/" + myType.ToString() + "_ragdoll")) as GameObject;
		normalFish.name = "Default";
		normalFish.transform.parent = transform;
		normalFish.transform.localScale = Vector3.one;
		normalFish.transform.localPosition = Vector3.up * 5f;

		maxFish = Instantiate(Resources.Load("Prefabs/FishRagdolls/" + myType.ToString() + "_ragdoll")) as GameObject;
		maxFish.name = "Biggest";
		maxFish.transform.parent = transform;
		maxFish.transform.localScale = Vector3.one * (maxSize + maxSizeVariance);
		maxWeight = myFish.Weight(maxSize + maxSizeVariance);
		maxFish.transform.localPosition = Vector3.zero;

		compareFish = Instantiate(Resources.Load("Prefabs/FishRagdolls/" + myType.ToString() + "_ragdoll")) as GameObject;
		compareFish.name = "At size " + compareWeight;
		compareFish.transform.parent = transform;
		// The compare copy is scaled by Fish.Scale for the requested weight, so it shows how large
		// a fish of that weight looks next to the extremes.
		compareFish.transform.localScale = Vector3.one * myFish.Scale(compareWeight);
		compareFish.transform.localPosition = -Vector3.up * 10f;

	}

	/// <summary>
	/// Sizes are clamped to 0–1 and 1–20, and weights are recomputed with the current
	/// weightAtScale1, so edits to it take effect.
	/// </summary>
	public void Refresh() {

		//minSize
		minSize = Mathf.Clamp(minSize, 0f, 1f);
		minFish.transform.localScale = Vector3.one * (minSize - minSizeVariance);
		minWeight = myFish.Weight(minSize - minSizeVariance, weightAtScale1);

		//maxSize
		maxSize = Mathf.Clamp(maxSize, 1f, 20f);
		maxFish.transform.localScale = Vector3.one * (maxSize + maxSizeVariance);
		maxWeight = myFish.Weight(maxSize + maxSizeVariance, weightAtScale1);

	}

	private void SetStats(Fish fish) {
		this.myType = fish.FishType;
		if (string.IsNullOrEmpty(fish.Key)) {
			this.key = "#FISH_" + fish.FishType.ToString().ToUpper();

		} else {
			this.key = fish.Key;
		}
		minDepth = fish.myDepth.min;
		preferredDepth = fish.myDepth.optimal;
		maxDepth = fish.myDepth.max;
		minSize = fish.size.min;
		maxSize = fish.size.max;
		weightAtScale1 = fish.size.defaultWeight;
		minSizeVariance = fish.size.minDiversion;
		maxSizeVariance = fish.size.maxDiversion;
		weightAtPreferredDepth = fish.size.weightAtPrefDepth;
		catchPercentAtPreferredDepth = fish.maxCatchChance;
		nightMultiplier = fish.nightMultiplier;
	}

	/// <summary>
	/// This overwrites myType with the single flag 1 &lt;&lt; index (index 3 gives 8) and rebuilds
	/// key from it, so the row is labelled by index. Columns follow the fixed order below.
	/// </summary>
	public string GetCSVString(int index) {

		string result = string.Empty;
		myType = (Fishes)(1 << index);
		key = "#FISH_" + myType.ToString().ToUpper();

		result += key + ",";
		result += minDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += preferredDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += maxDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += minSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += maxSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += weightAtScale1.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += minSizeVariance.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += maxSizeVariance.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += catchPercentAtPreferredDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += weightAtPreferredDepth.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",";
		result += nightMultiplier.ToString(System.Globalization.CultureInfo.InvariantCulture);
		return result;
	}

	/// <summary>
	/// Orders tweakers by the numeric enum value; the same type compares as 0.
	/// </summary>
	public int CompareTo(FishSizeTweaker other) {
		Debug.Log("Comparing " + myType + " to " + other.myType);
		if (other.myType == myType) {
			return 0;
		}
		return ((int)myType) > ((int)other.myType) ? 1 : -1;
	}
}
