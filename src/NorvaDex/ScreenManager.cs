/*
 * Keeps the stack of screens and popups on the persistent object of the first scene, which also
 * carries the UI EventSystem. A screen is a scene loaded by name whose root holds a GameScreen:
 * PushScene loads it over the current screen, which is deactivated until PopScene removes the new
 * one again; ReplaceScene loads it alone, unloading every other scene. PushPopup instantiates a
 * popup prefab over the top screen (as its child, so it goes away with it), translates it and
 * fills its title and message. The top entry gets OnActivate and the one it covers OnDeactivate.
 * Escape, or Back, sends the back button to the top entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace NorvaDex
{
	public class ScreenManager : MonoBehaviour
	{
		public static ScreenManager Instance { get; private set; }

		public EventSystem EventSystem { get; private set; }

		/// <summary>
		/// True from PushScene or ReplaceScene until the loaded screen has started.
		/// </summary>
		public bool Transition { get { return loading != null; } }

		readonly List<GameScreen> stack = new List<GameScreen>();
		string loading;
		bool showLoaded = true;

		void Awake()
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			EventSystem = GetComponent<EventSystem>();
			if (!EventSystem)
				EventSystem = gameObject.AddComponent<EventSystem>();
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape) && !Transition)
				Back();
		}

		void Clean()
		{
			stack.RemoveAll(s => s == null);
		}

		GameScreen Top
		{
			get
			{
				Clean();
				return stack.Count > 0 ? stack[stack.Count - 1] : null;
			}
		}

		/// <summary>
		/// The top entry's object, or with popups false the top screen's (its popups are its children).
		/// </summary>
		public GameObject PeekScene(bool popups = true)
		{
			Clean();
			int i = popups ? stack.Count - 1 : stack.FindLastIndex(s => !(s is PopupScreen));
			return i >= 0 ? stack[i].gameObject : null;
		}

		/// <summary>
		/// showTransition plays the new screen's "Show", hideTransition the covered screen's "Hide".
		/// </summary>
		public void PushScene(string scene, bool showTransition = true, bool hideTransition = true)
		{
			GameObject covered = PeekScene(false);
			Deactivate(Top);
			if (covered)
			{
				GameScreen screen = covered.GetComponent<GameScreen>();
				if (hideTransition && screen.transitionAnimator)
					screen.transitionAnimator.Play("Hide");
				covered.SetActive(false);
			}
			Load(scene, LoadSceneMode.Additive, showTransition);
		}

		public void ReplaceScene(string scene)
		{
			Deactivate(Top);
			stack.Clear();
			Load(scene, LoadSceneMode.Single, true);
		}

		/// <summary>
		/// Removes the top screen with the popups over it and reactivates the screen below.
		/// </summary>
		public void PopScene()
		{
			Clean();
			int i = stack.FindLastIndex(s => !(s is PopupScreen));
			if (i < 0)
				return;
			GameObject top = stack[i].gameObject;
			Deactivate(Top);
			stack.RemoveRange(i, stack.Count - i);
			Destroy(top);
			Activate(true);
		}

		public void Back()
		{
			GameScreen top = Top;
			if (top)
				top.OnBackButton();
		}

		public PopupScreen PushPopup(string name, string title = "", string message = "", string extra = "")
		{
			GameObject scene = PeekScene(false);
			GameObject go = (GameObject)Instantiate(Resources.Load(name), scene ? scene.transform : null);
			go.name = name;
			Translate.Children(go);
			PopupScreen popup = go.GetComponent<PopupScreen>();
			if (!string.IsNullOrEmpty(title))
				popup.title.text = Translate.String(title);
			if (!string.IsNullOrEmpty(message))
				popup.content.text = Translate.String(message);
			Deactivate(Top);
			stack.Add(popup);
			Activate(false);
			return popup;
		}

		/// <summary>
		/// Puts a started screen that is not on the stack yet on top (the one PushScene or ReplaceScene loaded).
		/// </summary>
		internal void Register(GameScreen screen)
		{
			if (stack.Contains(screen))
				return;
			loading = null;
			Translate.Children(screen.gameObject);
			Deactivate(Top);
			stack.Add(screen);
			Activate(showLoaded);
			showLoaded = true;
		}

		/// <summary>
		/// Takes a closing popup off the stack; the entry below becomes active again if it was on top.
		/// </summary>
		internal void Remove(PopupScreen popup)
		{
			bool wasTop = Top == popup;
			Deactivate(popup);
			stack.Remove(popup);
			if (wasTop)
				Activate(false);
		}

		void Load(string scene, LoadSceneMode mode, bool show)
		{
			loading = scene;
			showLoaded = show;
			SceneManager.LoadScene(scene, mode);
		}

		void Activate(bool show)
		{
			GameScreen top = Top;
			if (!top || top.active)
				return;
			GameObject screen = PeekScene(false);
			if (screen && !screen.activeSelf)
				screen.SetActive(true);
			if (show && top.transitionAnimator)
				top.transitionAnimator.Play("Show");
			top.active = true;
			top.OnActivate();
		}

		void Deactivate(GameScreen screen)
		{
			if (!screen || !screen.active)
				return;
			screen.active = false;
			screen.OnDeactivate();
		}
	}
}
