/*
 * Keeps per-species catch statistics in memory: total weight, number caught and heaviest fish,
 * each keyed by the species name string. Load rebuilds all three tables from the rows in the
 * FishStatistics.db connection, and after that AddCaughtFish updates them one fish at a time while
 * the getters and totals read them. The three dictionaries share the same key set, because Load
 * adds every key to all three at once. AddCaughtFish ignores any species name that Load did not
 * add, so Load must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaughtFishManager {
    /// <summary>
    /// Created lazily on the first Instance access; the constructor is private, so this is the only
    /// instance.
    /// </summary>
    private static CaughtFishManager instance;
    private Dictionary<string, float> fishWeights;
    private Dictionary<string, int> fishAmounts;
    private Dictionary<string, float> records;

    private CaughtFishManager() {
        fishWeights = new Dictionary<string, float>();
        fishAmounts = new Dictionary<string, int>();
        records = new Dictionary<string, float>();
    }

    public static CaughtFishManager Instance {
        get {
            if (instance == null) {
                instance = new CaughtFishManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Clearing first lets Load run again without Dictionary.Add throwing on duplicate keys.
    /// </summary>
    public void Load() {
        fishWeights.Clear();
        fishAmounts.Clear();
        records.Clear();

        int c = FishStats.FISH_TYPE_COUNT;

        var db = DatabaseConnection.GetConnection("FishStatistics.db", true);

        var stats = db.LoadAll();

        for (int i = 0; i < c && stats != null; i++) {
            if (FishStats.fishContainer == null)
                FishStats.Initialize();

            // Stored FishID values are single bits, so species index 3 matches rows whose FishID
            // is 8; rows with any other value are not counted for this species.
            int id = 1 << i;
            var fishesOfType = stats.Where(x => x.FishID == id);
            int count = fishesOfType.Count();

            string name = FishStats.fishContainer[i].FishType.ToString();
            float sum = 0;
            // Max starts at zero, so a species with no rows gets a record of 0, the same value the
            // getters return for an unknown species.
            float max = 0;

            for (int x = 0; x < count; x++) {
                float weight = fishesOfType.ElementAt(x).Weight;
                sum += weight;
                if (weight > max)
                    max = weight;
            }

            fishWeights.Add(name, sum);
            fishAmounts.Add(name, fishesOfType.Count());
            records.Add(name, max);
        }
    }

    public void AddCaughtFish(CaughtFish fish) {
        string fishname = fish.Type.ToString();
        if (!fishWeights.ContainsKey(fishname)) {
            Debug.LogWarning("No " + fishname + " in caught fishes");
            return;
        }
        fishWeights[fishname] += fish.Size;
        fishAmounts[fishname]++;

        float record = records[fishname];
        if (record < fish.Size) {
            records[fishname] = fish.Size;
        }
    }

    public float GetFishWeightTotal(Fishes type) {
        if (fishWeights.ContainsKey(type.ToString()))
            return fishWeights[type.ToString()];
        return 0;
    }

    public float GetFishWeightRecord(Fishes type) {
        if (records.ContainsKey(type.ToString()))
            return records[type.ToString()];
        return 0;
    }

    public int GetFishCount(Fishes type) {
        if (fishAmounts.ContainsKey(type.ToString()))
            return fishAmounts[type.ToString()];
        return 0;
    }

    public int FishesTotalAmount {
        get {
            int total = 0;
            foreach (KeyValuePair<string, int> kvp in fishAmounts)
                total += kvp.Value;

            return total;
        }
    }

    public float FishesTotalWeight {
        get {
            float total = 0;
            foreach (var p in fishWeights)
                total += p.Value;
            return total;
        }
    }

    public string FishTotalWeight_string { get { return Formatter.FishWeight(FishesTotalWeight); } }
}
