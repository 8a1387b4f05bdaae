/*
 * Models one fish species' depth range and size rules, and derives bite chance, random catch size
 * and weight from a depth. Most calculations map a depth linearly onto a value range with
 * ProjectedValue, split at the optimal depth: one segment runs from min depth to optimal, the
 * other from optimal to max depth. Weight grows with the cube of scale, and Scale is its inverse.
 * Depths outside min..max yield 0 in every depth-based method.
 */
using System;
using UnityEngine;

[Serializable]
public class Fish
{
	/// <summary>
	/// Holds scale limits and variance bounds plus two reference weights: defaultWeight is the
	/// weight at scale 1, and weightAtPrefDepth is the weight reached at the optimal depth.
	/// </summary>
	public struct Size
	{
		public float min;
		public float max;
		public float minDiversion;
		public float maxDiversion;
		public float weightAtPrefDepth;
		public float defaultWeight;
		
		public Size(float min, float max, float minDiversion,float maxDiversion, float defaultWeight, float weightAtPrefDepth)
		{
			this.min = min;
			this.minDiversion = minDiversion;
			this.max = max;
			this.weightAtPrefDepth = weightAtPrefDepth;
			this.maxDiversion = maxDiversion;
			this.defaultWeight = defaultWeight;
		}
	}
		
	public struct Depth
	{
		public float min;
		public float optimal;
		public float max;

		public Depth(float min, float optimal, float max)
		{
			this.min = min;
			this.max = max;
			this.optimal = optimal;
		}
	}

	private Fishes myType;

	public float maxCatchChance;
	public float nightMultiplier;
	public Size size;
	public Depth myDepth;

	public Fish(Fishes type, string id, Depth depth, Size size, float maxCatchChance, float nightMultiplier){
		myType = type;
		this.nightMultiplier = nightMultiplier;
		myDepth = depth;
		this.size = size;
		this.maxCatchChance = maxCatchChance;
		this.Key = id;
	}

	public string Key { get; private set; }

	public float BiteChance(float depth){
		if (depth > myDepth.max || depth < myDepth.min)
			return 0;

		// Determine bitechance at depth;
		float chance = DepthMultiplier (depth) * maxCatchChance;
		// Night multiplies the chance by nightMultiplier, and the time of day is read from the
		// current competition on every call.
		if(Game.CurrentCompetition.timeOfDay == TimeOfDay.Night)
			chance *= nightMultiplier;

		return chance;
	}
		
	public float FishSize(float depth){
		if (depth < myDepth.min || depth > myDepth.max)
			return 0;

		// The random depth drawn next lies between min and the given depth, so a shallow cast
		// limits the depth used and therefore the scale.
		float scale = 0;
		// Select a random depth that is closer to 0
		// Chances to catch big fish is smaller if selected depth is close to 0
		depth = UnityEngine.Random.Range(myDepth.min, depth);

		// Determine scale based on fishing depth
		if (depth < myDepth.optimal){
			// For example, with depths 2, 6 and 10, size.min 0.5 and a scale of 1 at optimal,
			// depth 4 gives 0.5 + 0.5 × 0.5 = 0.75.
			scale = ProjectedValue(myDepth.min, myDepth.optimal, size.min, Scale(size.weightAtPrefDepth), depth);
		}else{
			scale = ProjectedValue(myDepth.optimal, myDepth.max, Scale(size.weightAtPrefDepth), size.max, depth);
		}

		// Get some random variance in scale
		float var = ProjectedValue(myDepth.min, myDepth.max, size.minDiversion, size.maxDiversion, depth);
		// The variance bound itself scales linearly from minDiversion at min depth to maxDiversion
		// at max depth, and the result moves up or down by at most that bound.
		return scale + UnityEngine.Random.Range(-var, var);
	}
	/// <summary>
	/// Gives the same base scale as FishSize, but without the random depth or variance, so the
	/// result is deterministic.
	/// </summary>
	public float FishScale_OnlyDepth(float depth)
	{
		if (depth < myDepth.min || depth > myDepth.max)
			return 0f;
		
		if (depth < myDepth.optimal){
			return ProjectedValue(myDepth.min, myDepth.optimal, size.min, Scale(size.weightAtPrefDepth), depth);
		}
		return ProjectedValue(myDepth.optimal, myDepth.max, Scale(size.weightAtPrefDepth), size.max, depth);
	}
	/// <summary>
	/// Gets the difference in weight that the maximum scale variance causes at certain depth.
	/// </summary>
	/// <returns>The weight variance at depth.</returns>
	/// <param name="depth">Depth.</param>
	public float VarianceAtDepth(float depth)
	{
		if (depth < myDepth.min || depth > myDepth.max)
			return 0f;
		
		float scale = 0f;
		
		if (depth < myDepth.optimal){
			scale = ProjectedValue(myDepth.min, myDepth.optimal, size.min, Scale(size.weightAtPrefDepth), depth);
		}else{
			scale = ProjectedValue(myDepth.optimal, myDepth.max, Scale(size.weightAtPrefDepth), size.max, depth);
		}
		
		float var = ProjectedValue(myDepth.min, myDepth.max, size.minDiversion, size.maxDiversion, depth);
		// Returns the weight difference between the base scale plus its full variance and the base
		// scale alone at this depth.
		return Weight(scale + var) - Weight(scale);
	}
	public float Weight(float scale, float weightAtScale1 = -1)
	{
		// A reference weight of zero or less falls back to defaultWeight. For example,
		// defaultWeight 1.5 and scale 2 give 1.5 × 8 = 12.
		if (weightAtScale1 <= 0f)
			return size.defaultWeight * scale * scale * scale;
		
		return weightAtScale1 * scale * scale * scale;
	}
	public float Scale(float weight, float weightAtScale1 = -1)
	{
		if (weightAtScale1 <= 0f)
			weightAtScale1 = size.defaultWeight;
		
		// Takes the cube root of the weight ratio, inverting Weight: 12 divided by 1.5 is 8, which
		// gives scale 2.
		return Mathf.Pow(weight / weightAtScale1, 1f/3f);
	}

	private float DepthMultiplier(float depth){
		if (depth > myDepth.max || depth < myDepth.min)
			return 0;
		
		float range, projectRange;
		// Above optimal the ramp runs from max (0) to optimal (1); otherwise it runs from min (0)
		// to optimal (1). With depths 2, 6 and 10, depths 4 and 8 both give 0.5, and depth 6 gives
		// 1.
		if (depth > myDepth.optimal)
		{
			range = myDepth.max;
			projectRange = myDepth.optimal;
		}
		else
		{
			range = myDepth.min;
			projectRange = myDepth.optimal;
		}
		return ProjectedValue(range, projectRange, 0, 1, depth);
	}

	private float ProjectedValue(float rangeMin, float rangeMax, float projectedRangeMin, float projectedRangeMax, float value){
		// Equal range ends make this divide by zero, so min, optimal and max must differ wherever
		// they bound a segment.
		value = (value - rangeMin) / (rangeMax - rangeMin);
		value = projectedRangeMin +
			value * (projectedRangeMax - projectedRangeMin);

		return value;
	}

	public Fishes FishType {
		get {
			return myType;
		}
		private set {
			myType = value;
		}
	}

	public string Name {
		get{
			return NorvaDex.Translate.String (Key);
		}
	}

}
