/*
 * Persists tournament progress in the tournament_data section of a BinaryStorage. It stores the
 * best record of every tournament and, when one is in progress, its current competition,
 * per-competitor scores, biggest-fish holder and AI difficulties. The section is read back by
 * position with no field names, so any change to the order of writes in Save must be matched by
 * the reads in Load. Records are matched to TournamentSetup entries by ID, and saved IDs with no
 * matching tournament are read and then dropped.
 */
using System.Collections.Generic;

public class TournamentDataManager {
    private static TournamentDataManager instance;
    private TournamentDataManager() { }

    private static bool initialized = false;

    public static TournamentDataManager Instance {
        get {
            if (!initialized) {
                instance = new TournamentDataManager();
                initialized = true;
            }
            return instance;
        }
    }

    public void Load(BinaryStorage storage) {
        storage.Seek("tournament_data", false);

        var allTournaments = TournamentSetup.Instance.tournaments;

        // The count comes first, and each record entry after it is an ID string followed by an
        // int.
        int amount = storage.ReadInt(0);
        for (int i = 0; i < amount; i++) {
            string maintournID = storage.ReadString(string.Empty);
            int record = storage.ReadInt(0);

            for (int j = 0; j < allTournaments.Count; j++) {
                if (allTournaments[j].ID.Equals(maintournID)) {
                    allTournaments[j].record = record;
                }
            }
        }

        // A false flag ends the section; Save writes false when no tournament is running or the
        // current one has ended.
        bool hasOngoing = storage.ReadBool(false);
        if (hasOngoing) {
            var compScoreDict = new Dictionary<string, int>();
            var compAIDifficulty = new Dictionary<string, float>();

            string tournID = storage.ReadString(string.Empty);
            int competitionIndex = storage.ReadInt(0);

            // Load reads the AI difficulty list with this same count, so Save relies on
            // aiDifficulties holding as many entries as scores.
            int count = storage.ReadInt(0);
            for (int i = 0; i < count; i++) {
                string competitionID = storage.ReadString(string.Empty);
                int competitionScore = storage.ReadInt(0);
                compScoreDict.Add(competitionID, competitionScore);
            }

            int tournamentIndex = 0;
            for (; tournamentIndex < allTournaments.Count; tournamentIndex++) {
                if (allTournaments[tournamentIndex].ID.Equals(tournID)) {
                    allTournaments[tournamentIndex].SetOngoing(competitionIndex);
                    allTournaments[tournamentIndex].scores = compScoreDict;
                    break;
                }
            }

            if (tournamentIndex == allTournaments.Count)
                return;

            // These three reads come after the score list and before the difficulty list, the same
            // order Save writes them.
            allTournaments[tournamentIndex].BiggestFishOwner = storage.ReadString(string.Empty);
            allTournaments[tournamentIndex].biggestFishID = storage.ReadInt(0);
            allTournaments[tournamentIndex].biggestFishSize = storage.ReadFloat(0);

            for (int i = 0; i < count; i++) {
                string id = storage.ReadString(string.Empty);
                // -1 is the fallback passed to ReadFloat; a repeated ID keeps the last value read.
                float value = storage.ReadFloat(-1f);

                if (!compAIDifficulty.ContainsKey(id))
                    compAIDifficulty.Add(id, value);
                else
                    compAIDifficulty[id] = value;
            }

            allTournaments[tournamentIndex].aiDifficulties = compAIDifficulty;
        }
    }

    public void Save(BinaryStorage storage) {
        storage.Seek("tournament_data", true);

        Tournament[] allTournaments = TournamentSetup.Instance.GetTournaments();
        int count = allTournaments.Length;

        storage.Write(count);
        for (int i = 0; i < count; i++) {
            storage.Write(allTournaments[i].ID);
            storage.Write(TournamentSetup.Instance.tournaments[i].record);
        }

        var ongoing = Game.CurrentTournament;
        if (ongoing == null || ongoing.hasTournamentEnded) {
            storage.Write(false);
        } else {
            storage.Write(true);

            storage.Write(ongoing.ID);
            storage.Write(ongoing.CurrentCompetitionIndex);

            // The score count is written first so Load knows how many ID and score pairs follow.
            storage.Write(ongoing.scores.Count);
            foreach (var pair in ongoing.scores) {
                string compid = pair.Key;
                int comppscore = pair.Value;
                storage.Write(compid);
                storage.Write(comppscore);
            }

            storage.Write(ongoing.BiggestFishOwner);
            storage.Write(ongoing.biggestFishID);
            storage.Write(ongoing.biggestFishSize);

            foreach (var pair in ongoing.aiDifficulties) {
                string compid = pair.Key;
                float value = pair.Value;

                storage.Write(compid);
                storage.Write(value);
            }

        }
        storage.Flush();
    }

}
