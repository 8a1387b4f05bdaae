/*
 * Base of every screen and popup. A screen is the root object of a scene that ScreenManager loads
 * by name. Start puts a screen that ScreenManager did not push itself (the first scene's screen, a
 * scene loaded directly) on top of its stack. ScreenManager calls OnActivate when the screen becomes
 * the top one and OnDeactivate when another covers it or it goes away; active is true in between.
 * The back button goes back to the previous screen.
 */
using UnityEngine;

namespace NorvaDex
{
	public class GameScreen : MonoBehaviour
	{
		/// <summary>
		/// Plays "Show" when the screen comes in and "Hide" when another screen covers it.
		/// </summary>
		public Animator transitionAnimator;

		public bool active { get; internal set; }

		public virtual void Start()
		{
			if (ScreenManager.Instance)
				ScreenManager.Instance.Register(this);
		}

		public virtual void Update() { }
		public virtual void OnEnable() { }
		public virtual void OnDisable() { }
		public virtual void OnActivate() { }
		public virtual void OnDeactivate() { }

		public virtual void OnBackButton()
		{
			ScreenManager.Instance.PopScene();
		}
	}
}
