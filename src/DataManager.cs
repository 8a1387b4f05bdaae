/*
 * Coordinates saving and loading of every persisted subsystem through one BinaryStorage file. Load
 * opens the file, lets each manager read its own section, then closes it; Save lets the managers
 * write their sections before committing the file. Key bindings and catch statistics do not take
 * the storage and only join the sequence.
 */
using UnityEngine;

public class DataManager {
    private const string FILE_NAME = "IceLakesData.bytes";

    private static DataManager instance;
    private DataManager() { }

    private static bool initialized = false;

    public static DataManager Instance {
        get {
            if (!initialized) {
                initialized = true;
                instance = new DataManager();
            }
            return instance;
        }
    }

    public void Load() {
        BinaryStorage s = new BinaryStorage(FILE_NAME);

        bool succ = s.Load();

        // A failed load is only logged; every manager still runs its Load against the storage
        // afterwards.
        if (!succ)
            Debug.Log("Couldn't load savedata: " + FILE_NAME);

        AchievementManager.Instance.Load(s);
        UserPlayerConfigure.Instance.Load(s);
        Configure.Instance.Load(s);
        TournamentDataManager.Instance.Load(s);
        KeyBindings.Instance.Load();
        CaughtFishManager.Instance.Load();

        s.Close();
    }

    public void Save() {
        BinaryStorage s = new BinaryStorage(FILE_NAME);

        Configure.Instance.Save(s);
        UserPlayerConfigure.Instance.Save(s);
        AchievementManager.Instance.Save(s);
        TournamentDataManager.Instance.Save(s);

        KeyBindings.Instance.Save();

        s.Save();
    }

    public void Init() {
        if (!initialized) {
            initialized = true;
            instance = new DataManager();
        }
    }
}
