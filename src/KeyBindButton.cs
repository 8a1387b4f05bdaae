/*
 * Displays one action binding: setting ID puts the translation of "#ACTION_" plus the upper-cased
 * id in label, and setting Key writes a short key name to keyLabel.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyBindButton : MonoBehaviour {

	public Text label;
	public Text keyLabel;
	public Button button;

	protected string id;
	protected KeyCode key;

	public string ID
	{
		get{ return id;}
		set
		{
			id = value;
			label.text = NorvaDex.Translate.String("#ACTION_" + id.ToUpper());
		}
	}

	public KeyCode Key
	{
		get{ return key;}
		set
		{
			key = value;

			string keyLabelText = key.ToString ();
			// Alpha5 shows as "5" and None as "-"; every other code keeps its enum name.
			if(keyLabelText.ToLower().StartsWith("alpha"))
			{
				keyLabelText = keyLabelText.Substring(keyLabelText.Length-1, 1);
			}
			else if(keyLabelText.ToLower() == "none")
			{
				keyLabelText = "-";
			}

			keyLabel.text = keyLabelText;
		}
	}

}
