using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using System.Collections;


public class SoundTable : MonoBehaviour {
	
	[SerializeField]
	private AudioMixer mixer;
	[SerializeField]
	private AudioMixerGroup uiMixerGroup;
	[SerializeField]
	private AudioMixerGroup musicMixerGroup;
	[SerializeField]
	private AudioMixerGroup soundEffectMixerGroup;

	
	public AudioClipCategory[] categories;
	public AudioClipInfo[] clipSetup;
    public AudioClip[] music;

    private static readonly string folder = "Sounds/";
    private bool paused;
   
    private static List<AudioClipInfo> clips;

	private static SoundTable instance;
	public static SoundTable Instance { get { return instance; } }

    public AudioMixerGroup SoundMixerGroup {
        get { return soundEffectMixerGroup; }
    }

    public AudioMixerGroup MusicMixerGroup {
        get { return musicMixerGroup; }
    }

    public AudioMixerGroup UIMixerGroup {
        get { return uiMixerGroup; }
    }

    private AudioSource musicSource;

    private void Awake() {
		if (instance != null) {
			Destroy(this);
			return;
		}
		instance = this;

        clips = new List<AudioClipInfo>();
		for (int i = 0; i < clipSetup.Length; ++i) {
			clips.Add(new AudioClipInfo {
				clip = clipSetup[i].clip,
				volume = clipSetup[i].volume,
			});
		}

        SettingsBase.onSettingsSaved += Refresh;
        Refresh();
    }

    private void OnDestroy() {
        SettingsBase.onSettingsSaved -= Refresh;
    }

    public void SetGamePaused(bool gamePaused) {
        paused = gamePaused;
        Refresh();
    }

    public void PlayMusic(int index, float fadeTime = 0) {
        if (musicSource == null) {
            GameObject g = new GameObject("Music");
            g.transform.SetParent(transform, true);
            musicSource = g.AddComponent<AudioSource>();
            musicSource.ignoreListenerPause = true;
            musicSource.ignoreListenerVolume = true;
            musicSource.outputAudioMixerGroup = musicMixerGroup;
            musicSource.loop = true;
        }
          
        musicSource.clip = music[index];
        musicSource.Play();
        if (fadeTime <= 0) {
            SetMusicVolume(Configure.Instance.MusicVolume);
        } else {
            StartCoroutine(FadeMusic(Configure.Instance.AudioEnabled ? Configure.Instance.MusicVolume : 0, fadeTime));
        }
    }

    public void PauseMusic(float fadeTime = 0) {
        if (musicSource == null) {
            return;
        }
        if (fadeTime <= 0) {
            musicSource.Pause();
        } else {
            StartCoroutine(FadeMusic(0, fadeTime));
        }
    }

    private IEnumerator FadeMusic(float volume, float fadeTime) {
        float targetDB = ValueToDesibel(volume);
        float v;
        if (!mixer.GetFloat("MusicVolume", out v)) {
            yield break;
        }
        float timer = 0;
        while (v != targetDB) {
            timer = Mathf.Clamp01(timer + Time.deltaTime / fadeTime);
            v = Mathf.Lerp(v, targetDB, timer);
            mixer.SetFloat("MusicVolume", v);
            yield return null;
        }
    }

    private void Refresh() {
        SetAudioVolume(Configure.Instance.AudioEnabled && !paused ? Configure.Instance.AudioVolume : 0);
        float musicVolume = 0;
        if (Configure.Instance.AudioEnabled) {
            if (Configure.Instance.MusicIngame) {
                musicVolume = Configure.Instance.MusicVolume;
            } else if(!paused && string.IsNullOrEmpty(Configure.Instance.ActiveLevel)) {
                musicVolume = Configure.Instance.MusicVolume;
            }
        }
        SetMusicVolume(musicVolume);
        SetUIVolume(Configure.Instance.AudioEnabled ? Configure.Instance.AudioVolume : 0);
    }

    private void SetAudioVolume(float volume) {
        mixer.SetFloat("SoundVolume", ValueToDesibel(volume));
    }

    private void SetMusicVolume(float volume) {
        mixer.SetFloat("MusicVolume", ValueToDesibel(volume));
    }

    private void SetUIVolume(float volume) {
        mixer.SetFloat("UIVolume", ValueToDesibel(volume));
    }

    private float ValueToDesibel(float linearValue) {
        if(linearValue > 0) {
            linearValue = Mathf.Clamp01(linearValue);
            return 20 * Mathf.Log10(linearValue);
        } else {
            return -80f;
        }
    }

    public static AudioClipInfo GetClip(string clip) {
		for (int i = 0; i < clips.Count; ++i) {
            if(clips[i].clip != null && clips[i].clip.name == clip) {
				return clips[i];
			}
		}
        AudioClip c = Resources.Load(folder + clip) as AudioClip;
        if (c == null) {
            //primitive error handling....
            Debug.LogWarning("Cannot find audio resource:" + folder + clip);
            return new AudioClipInfo();
        }

        AudioClipInfo temp = new AudioClipInfo {
            clip = c,
            volume = 1,
        };
        clips.Add(temp);
        return temp;
	}

	public static AudioClipInfo GetClipFromCategory(string category) {
		if (Instance == null) {
			return new AudioClipInfo();
		}
		for (int i = 0; i < instance.categories.Length; ++i) {
			var cat = instance.categories[i];
			if (cat.name == category) {
				return cat.clips[UnityEngine.Random.Range(0, cat.clips.Length)];
			}
		}
		return new AudioClipInfo();
	}

    
}
