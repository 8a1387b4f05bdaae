/*
 * A popup: a prefab that ScreenManager.PushPopup puts over the current screen, as a child of it,
 * with its title and content texts filled in. ClosePopup takes it off the stack, destroys it and
 * then tells the OnClose subscribers whether it was accepted. The back button closes it as
 * cancelled.
 */
using UnityEngine.UI;

namespace NorvaDex
{
	public class PopupScreen : GameScreen
	{
		public delegate void CloseEvent(bool ok);
		public event CloseEvent OnClose;

		public Text title;
		public Text content;

		bool closed;

		public virtual void ClosePopup(bool ok)
		{
			// A popup closes once, even when a key and a button both close it in the same frame.
			if (closed)
				return;
			closed = true;
			if (ScreenManager.Instance)
				ScreenManager.Instance.Remove(this);
			Destroy(gameObject);
			if (OnClose != null)
				OnClose(ok);
		}

		public override void OnBackButton()
		{
			ClosePopup(false);
		}
	}
}
