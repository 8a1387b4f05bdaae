/*
 * Builds one KeyBindButton row under listContent for each rebindable action in
 * KeyBindings.Instance.Keys. Clicking a row opens a PopupKeyBind, and closing it with ok stores
 * the pressed key on the button and in KeyBindings, then rebuilds the list. Save persists the
 * bindings through KeyBindings.Instance.Save.
 */
using NorvaDex;
using UnityEngine;

public class SettingsKeyBinding : SettingsBase
{
	public GameObject listObjectPrefab;

	public GameObject listContent;

	public override bool HasChanged
	{
		get
		{
			return false;
		}
	}

	private void Start()
	{
		Refresh();
	}

	public override void Refresh()
	{
		// Removes the old rows from the last child backwards; Object.Destroy takes effect at the
		// end of the frame.
		for (int childIndex = listContent.transform.childCount - 1; childIndex >= 0; childIndex--)
		{
			UnityEngine.Object.Destroy(listContent.transform.GetChild(childIndex).gameObject);
		}
		foreach (KeyBindings.ActionKey key in KeyBindings.Instance.Keys)
		{
			if (key.Rebindable)
			{
				GameObject listObject = UnityEngine.Object.Instantiate(listObjectPrefab);
				KeyBindButton btn = listObject.GetComponent<KeyBindButton>();
				btn.button.onClick.AddListener(delegate
				{
					ChangeKey(btn);
				});
				btn.ID = key.id;
				btn.Key = key.key;
				listObject.transform.SetParent(listContent.transform, false);
			}
		}
	}

	public override void Load()
	{
	}

	public override void Save()
	{
		base.Save();
		KeyBindings.Instance.Save();
	}

	public override void Reset()
	{
		KeyBindings.Instance.Reset();
		base.Reset();
	}

	public void ChangeKey(KeyBindButton btn)
	{
		PopupKeyBind popupKeyBind = (PopupKeyBind)ScreenManager.Instance.PushPopup("PopupKeyBind", string.Empty, Translate.String("#PRESS_KEY_FOR") + " " + btn.label.text, string.Empty);
		popupKeyBind.PressedKey = btn.Key;
		popupKeyBind.OnClose += delegate(bool ok)
		{
			if (ok)
			{
				btn.Key = popupKeyBind.PressedKey;
				KeyBindings.Instance.SetKey(btn.ID, popupKeyBind.GetComponent<PopupKeyBind>().PressedKey);
				Refresh();
			}
		};
	}
}
