/*
 * Holds the action-to-key table as one shared object and turns key presses into action callbacks.
 * Instance creates it on first use, fills it from the default table with Reset, then overlays
 * saved keys with Load; Save writes them back to PlayerPrefs under "KEY_" plus each id. Update
 * fires onTriggered for each active binding whose key went down. KeysEnabled gates Update,
 * TriggerAction and the raw key queries together, while single actions can be switched off by id
 * and keep their key.
 */
using UnityEngine;
using System;

public class KeyBindings : ScriptableObject {
	
	public delegate void KeyPressed();
	public class ActionKey
	{
		public string label;
		public string id;
		public KeyCode key;
		public KeyCode defaultKey;
		public KeyPressed onTriggered;

        /// <summary>
        /// Reset copies this flag from the defaults, where only accept and escape are false.
        /// </summary>
        bool rebindable = true;
		public bool active = true;

        public bool Rebindable
        {
            get { return rebindable;}
            set { rebindable = value;}
        }
	}

	ActionKey[] keys;

	/// <summary>
	/// Source for Reset; position in this array is also the order Load uses to settle duplicate
	/// saved keys.
	/// </summary>
	ActionKey[] defaultKeys = new ActionKey[]{
		new ActionKey(){id = "up", key = KeyCode.W},
		new ActionKey(){id = "down", key = KeyCode.S},
		new ActionKey(){id = "left", key = KeyCode.A},
		new ActionKey(){id = "right", key = KeyCode.D},
		new ActionKey(){id = "map", key = KeyCode.M},
        new ActionKey(){ id = "toggledepthmap", key = KeyCode.N},
        new ActionKey(){id = "drill", key = KeyCode.E},
		new ActionKey(){id = "cameratoggle", key = KeyCode.C},
		new ActionKey(){id = "showdrills", key = KeyCode.Q},
		new ActionKey(){id = "jump", key = KeyCode.Space},
		new ActionKey(){id = "showrods", key = KeyCode.Alpha1},
		new ActionKey(){id = "showjigs", key = KeyCode.Alpha2},
		new ActionKey(){id = "showhooks", key = KeyCode.Alpha3},
		new ActionKey(){id = "showbaits", key = KeyCode.Alpha4},
		new ActionKey(){id = "showlures", key = KeyCode.Alpha5},
		new ActionKey(){id = "togglefishing", key = KeyCode.F},
		new ActionKey(){id = "refreshbait", key = KeyCode.B},
		new ActionKey(){id = "slushscoop", key = KeyCode.R},
		new ActionKey(){id = "uselure", key = KeyCode.T},
		new ActionKey(){id = "togglerodmovement", key = KeyCode.G},
		new ActionKey(){id = "accept", key = KeyCode.Return, Rebindable = false},
		new ActionKey(){id = "escape", key = KeyCode.Escape, Rebindable = false},
	};

	private static KeyBindings instance;

	public bool KeysEnabled
	{
		get; private set;
	}

	public void Update()
	{
		// Several actions bound to the same code all fire on one press, because the loop does not
		// stop at a match.
		if(!KeysEnabled) return;
		for(int i = 0; i < keys.Length; i ++)
		{
			if(keys[i].active && Input.GetKeyDown(keys[i].key))
			{
				if(keys[i].onTriggered != null) keys[i].onTriggered();
			}
		}
	}

	void Awake()
	{
		// The first object to wake becomes the shared instance and starts with keys enabled; any
		// later one destroys itself.
		if(instance == null)
		{
			instance = this;
			KeysEnabled = true;
            DontDestroyOnLoad(this);
		}
		else
		{
			Destroy(this);
		}
	}

	public void EnableKeys(bool keysEnabled)
	{
		this.KeysEnabled = keysEnabled;
	}

	/// <summary>
	/// Exact, case-sensitive id match; only the first matching entry changes, and an unknown id
	/// does nothing.
	/// </summary>
	public void DisableKey(string key)
	{
		for(int i = 0; i < keys.Length; i ++)
		{
			if(keys[i].id == key)
			{
				keys[i].active = false;
				return;
			}
		}

	}
	public void EnableKey(string key)
	{
		for(int i = 0; i < keys.Length; i ++)
		{
			if(keys[i].id == key)
			{
				keys[i].active = true;
				return;
			}
		}
	}
	

	public void Reset()
	{
		// Only a missing array is allocated; existing entries keep their onTriggered and active
		// values, since only id, key and Rebindable are copied.
		if(keys == null)
		{
			keys = new ActionKey[defaultKeys.Length];
		}

		for(int i = 0; i < defaultKeys.Length; i ++)
		{
			if(keys[i] == null)
			{
				keys[i] = new ActionKey();
			}
			keys[i].id = defaultKeys[i].id;
			keys[i].key = defaultKeys[i].key;
            keys[i].Rebindable = defaultKeys[i].Rebindable;
        }
	}

	public bool isInUse(KeyCode code)
	{
		for(int i = 0; i < keys.Length; i ++)
		{
			if(code == keys[i].key)
			{
				return true;
			}
		}

		return false;
	}

	public ActionKey GetKey(string key)
	{
		// Lower-casing lets "Jump" find "jump"; the other id lookups here compare exactly.
		key = key.ToLower ();
		for(int i = 0; i < keys.Length; i ++)
		{
			if(keys[i].id.Equals(key))
			{
				return keys[i];
			}
		}

		return null;
	}

	public ActionKey GetKey(KeyCode key)
	{
		for(int i = 0; i < keys.Length; i ++)
		{
			if(keys[i].key == key)
			{
				return keys[i];
			}
		}
		
		return null;
	}

	public void TriggerAction(string action)
	{
		if(!KeysEnabled) return;
		for(int i = 0; i < keys.Length; i ++)
		{
			// Stops at the first id match; an inactive match does nothing and ends the search.
			if(keys[i].id == action)
			{
				if(keys[i].active)
				{
					keys[i].onTriggered();
				}
				break;
			}
		}
	}


	public bool GetKeyPressed(KeyCode key)
	{
		if(!KeysEnabled) return false;
		return Input.GetKey(key);
	}

	public bool GetKeyJustPressed(KeyCode key)
	{
		if(!KeysEnabled) return false;
		return Input.GetKeyDown(key);
	}

	/// <summary>
	/// Codes that IsLegalKey reports as not allowed for a binding.
	/// </summary>
	static KeyCode[] forbiddenKeys = new KeyCode[]{KeyCode.AltGr, KeyCode.LeftApple, KeyCode.RightApple, KeyCode.LeftCommand, KeyCode.RightCommand,
		KeyCode.RightWindows, KeyCode.LeftWindows, KeyCode.Menu, KeyCode.Mouse0, KeyCode.Mouse1, KeyCode.Tab,};

    public ActionKey[] Keys
    {
        get { return keys; }
    }

    public KeyCode GetKeyCode(string key)
    {
        ActionKey k = GetKey(key);
        if(k != null)
        {
            return k.key;
        }

        return KeyCode.None;
    }

    public void Save()
	{
		for(int i = 0; i < keys.Length; i ++)
		{
			PlayerPrefs.SetInt("KEY_" + keys[i].id, (int)keys[i].key);
		}
		PlayerPrefs.Save ();
	}

	public void Load()
	{
		for(int i = 0; i < keys.Length; i ++)
		{
            bool legal = true;

            
            // Falls back to the current key when nothing was saved for this id.
            KeyCode currentKey = (KeyCode)PlayerPrefs.GetInt("KEY_" + keys[i].id, (int)keys[i].key);
            
            // Only earlier entries are checked, so on a clash the first in array order keeps the
            // code: saved up=W and down=W leaves down as None.
            for (int j = 0; j < i; j++)
            {
                if(keys[j].key == currentKey)
                {
                    legal = false;
                    break;
                    
                }
            }
            if (legal)
            {
                keys[i].key = currentKey;
            }
            else
            {
                keys[i].key = KeyCode.None;
            }
        }
	}

	public void SetKey(string keyId, KeyCode key)
	{
		for(int i = 0; i < keys.Length; i ++)
		{
			if(keys[i].id.Equals(keyId))
			{
				keys[i].key = key;
				break;
			}
		}
	}

	public static bool IsLegalKey(KeyCode key)
	{
		for(int i = 0; i < forbiddenKeys.Length; i ++)
		{
			if(key == forbiddenKeys[i]) return false;
		}

		return true;
	}

	public static KeyBindings Instance
	{
		get
		{
			if(instance == null)
			{
				// Reset must run before Load: it allocates keys, and Load uses each current key as
				// the fallback for missing prefs.
				instance = ScriptableObject.CreateInstance<KeyBindings>();
				instance.Reset ();
				instance.Load ();
			}

			return instance;
		}
	}



	public string[] IDs
	{
		get 
		{
			string[] a = new string[keys.Length];
			for(int i = 0; i < keys.Length; i ++)
			{
				a[i] = keys[i].id;
			}
			return a;
		}
	}
}
