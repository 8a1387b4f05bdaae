/*
 * The persistent sound object: it carries the AudioListener (and the wind and snow ambience the
 * level attaches to it), so moving it moves the listener. The newest one is the Instance; a root
 * one survives scene loads.
 */
using UnityEngine;

namespace NorvaDex
{
	public class SoundManager : MonoBehaviour
	{
		public static SoundManager Instance { get; private set; }

		void Awake()
		{
			Instance = this;
			if (!GetComponent<AudioListener>())
				gameObject.AddComponent<AudioListener>();
			if (transform.parent == null)
				DontDestroyOnLoad(gameObject);
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}
	}
}
