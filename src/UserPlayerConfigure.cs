/*
 * Holds the player's name, inventory and handedness, and persists them. Name, active character
 * index, money, owned gear, consumables and equipped items go into the player_settings section of
 * a BinaryStorage, while handedness goes to PlayerPrefs. The section is read back by position with
 * no field names, so a change to the field order in one method must be matched in the other. The
 * static UserName property goes through Instance, so reading or setting it creates the singleton
 * when needed.
 */
using UnityEngine;

public class UserPlayerConfigure {
    private string userName;
    public PlayerInventory UserInventory { get; private set; }

    public bool LeftHanded { get; set; }

    private static bool initialized;
    /// <summary>
    /// userName is still null while the constructor runs, so this always sets the name from the
    /// #PLAYER translation key.
    /// </summary>
    private UserPlayerConfigure() {
        if (string.IsNullOrEmpty(userName)) {
            userName = NorvaDex.Translate.String("#PLAYER");
        }
        var inv = new PlayerInventory();
        UserInventory = inv;
    }

    private static UserPlayerConfigure instance = null;

    public static UserPlayerConfigure Instance {
        get {
            if (!initialized) {
                initialized = true;
                instance = new UserPlayerConfigure();
            }
            return instance;
        }
    }

    public void Save(BinaryStorage storage) {
        storage.Seek("player_settings", true);

        storage.Write(UserName);
        storage.Write(Configure.Instance.ActiveCharacterIndex);

        storage.Write(UserInventory.Money);
        var gear = UserInventory.Gear;
        // Gear is written as a count followed by that many ID strings; consumables follow as a
        // count and then ID and amount pairs.
        storage.Write(gear.Length);
        for (int i = 0; i < gear.Length; i++) {
            storage.Write(gear[i]);
        }

        var cons = UserInventory.Consumables;
        storage.Write(cons.Count);
        foreach (var kvp in cons) {
            storage.Write(kvp.Key);
            storage.Write(kvp.Value);
        }

        //Write equipment
        storage.Write(UserInventory.EquippedDrill);
        storage.Write(UserInventory.EquippedRod);
        storage.Write(UserInventory.EquippedLure);
        storage.Write(UserInventory.EquippedJig);
        storage.Write(UserInventory.EquippedHook);

        // Handedness is kept in PlayerPrefs rather than in the binary section, as an int where 1
        // means left-handed.
        storage.Flush();

        PlayerPrefs.SetInt("LeftHanded", LeftHanded ? 1 : 0);
    }

    public void Load(BinaryStorage storage) {
        storage.Seek("player_settings", false);

        string inGameName = storage.ReadString(string.Empty);
        if (string.IsNullOrEmpty(inGameName)) {
            inGameName = NorvaDex.Translate.String("#PLAYER");
        }
        if (string.IsNullOrEmpty(inGameName)) {
            inGameName = NorvaDex.Translate.String("#PLAYER");
        }
        UserName = inGameName;

        // Any exception while reading the rest of the section stops loading and calls
        // InitInventory. Gear and consumables added before the failure are already in the
        // inventory at that point.
        try {
            Configure.Instance.ActiveCharacterIndex = storage.ReadInt();

            UserInventory.Money = storage.ReadInt(); //Read amount of money

            int gearAmount = storage.ReadInt();      //Read how many pieces of gear there are
            for (int i = 0; i < gearAmount; i++) {        //Read individual IDs
                UserInventory.AddGear(storage.ReadString()); //Add them to the inventory and equip them later
            }


            int consAmount = storage.ReadInt();
            for (int i = 0; i < consAmount; i++) {
                string consumableID = storage.ReadString();
                int amount = storage.ReadInt();

                UserInventory.AddConsumable(consumableID, amount);
            }

            //If amount of gear is 0, then this is an old serialization
            if (gearAmount == 0) {
                UserInventory.InitInventory();
            } else {
                //Actually equip the gear
                string id = storage.ReadString();
                // Each equipped ID is read in turn; an empty ID falls back to the ID ItemManager
                // returns for that item type with argument 1.
                UserInventory.EquipItem(string.IsNullOrEmpty(id) ? ItemManager.Instance.GetItemID(ItemManager.DRILL, 1) : id);

                id = storage.ReadString();
                UserInventory.EquipItem(string.IsNullOrEmpty(id) ? ItemManager.Instance.GetItemID(ItemManager.ROD, 1) : id);
                id = storage.ReadString();
                UserInventory.EquipItem(string.IsNullOrEmpty(id) ? ItemManager.Instance.GetItemID(ItemManager.LURE, 1) : id);
                id = storage.ReadString();
                UserInventory.EquipItem(string.IsNullOrEmpty(id) ? ItemManager.Instance.GetItemID(ItemManager.JIG_MORMUSHKA, 1) : id);
                id = storage.ReadString();
                UserInventory.EquipItem(string.IsNullOrEmpty(id) ? ItemManager.Instance.GetItemID(ItemManager.HOOK, 1) : id);
            }
        } catch (System.Exception e) {
            Debug.LogError("Failed to load inventory." + e.StackTrace);
            UserInventory.InitInventory();
        }
        // Handedness is loaded outside the try block, so it is restored even when the inventory
        // fails to load.
        LeftHanded = 1 == PlayerPrefs.GetInt("LeftHanded", 0);
    }

    public void OpenEverything() {
        this.UserInventory.OpenEverything();
    }

    public static string UserName {
        get { return Instance.userName; }
        set { Instance.userName = value; }
    }
}
