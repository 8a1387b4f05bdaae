/*
 * Waits for one key press to rebind an action: Return cancels, and the first pressed code that
 * IsLegalKey accepts is taken, with a confirmation popup first if another action already uses it.
 */
using UnityEngine;
using NorvaDex;

public class PopupKeyBind : PopupScreen {

	PopupScreen confirmPopup;
    
	public override void Update ()
	{
		base.Update ();

		if(Input.GetKeyDown(KeyCode.Return))
        {
			ClosePopup(false);
            return;
        }

        // Escape and Return never reach the scan, and no key is read while the confirmation is
        // open.
        if (!Input.GetKeyDown(KeyCode.Escape) && Input.anyKeyDown && confirmPopup == null)
        {

			foreach (KeyCode code in System.Enum.GetValues(typeof(KeyCode))) {
				if (Input.GetKeyDown (code) && KeyBindings.IsLegalKey(code)) {
					KeyChangePopup(code);
					break;
				}
			}

		}
	}

	void KeyChangePopup(KeyCode current)
	{
		if(KeyBindings.Instance.isInUse(current) && current != PressedKey)
		{
			confirmPopup = ScreenManager.Instance.PushPopup("PopupOkCancel", "#POPUP_TITLE_KEY_IN_USE", "#CONFIRM_OVERRIDE_KEY", string.Empty);
			confirmPopup.OnClose += (ok) => 
			{
				if(ok)
				{
					var keyAction = 	KeyBindings.Instance.GetKey(current);
					
					// Overriding unbinds the other action by setting it to None.
					keyAction.key = KeyCode.None;
					
					PressedKey = current;
					ClosePopup(true);
				}
				else
				{
					ClosePopup(false);
				}
			};
		}
		else
		{
		 	
			PressedKey = current;
			ClosePopup(true);
		}
	}

	public KeyCode PressedKey
	{
		get;
		set;
	}

}
