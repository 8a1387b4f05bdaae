using System.Collections;
using UnityEngine;

public class Ambient : MonoBehaviour {

    private bool playWind2;
    private AudioSource wind;
    private AudioSource wind2;
    private AudioSource crow;
    private AudioSource iceCrack;

    private WaitForSeconds wait = new WaitForSeconds(1);
    private LevelScene level;

    private GameObject ambientSounds;
    private float maxVolume = 0.1f;

    private void OnEnable() {
        if (Configure.Instance.Dedicated) {
            enabled = false;
            return;
        }
        OnlineGameManager.onWindStrChange += SetWindVolume;
    }

    private void OnDisable() {
        if (!Configure.Instance.Dedicated) {
            OnlineGameManager.onWindStrChange -= SetWindVolume;
        }
    }

    private void SetWindVolume(short windSpeed) {
        maxVolume = windSpeed*0.05f;
    }
  
    // Use this for initialization
    private void Start () {
        if (Configure.Instance.Dedicated) {
            return;
        }
        ambientSounds = new GameObject("Ambient Sounds");
        ambientSounds.transform.parent = transform;
        wind = ambientSounds.AddComponent<AudioSource>();
        wind.loop = true;
        wind.playOnAwake = true;
        wind.Play();
        wind.volume = maxVolume;
        wind.spatialBlend = 0;
        wind.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;
        wind2 = ambientSounds.AddComponent<AudioSource>();
        wind2.loop = true;
        wind2.playOnAwake = false;
        wind2.Play();
        wind2.volume = 0;
        wind2.spatialBlend = 0;
        wind2.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;
        crow = ambientSounds.AddComponent<AudioSource>();
        crow.loop = false;
        crow.playOnAwake = false;
        crow.spatialBlend = 0;
        crow.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;
        iceCrack = ambientSounds.AddComponent<AudioSource>();
        iceCrack.loop = false;
        iceCrack.playOnAwake = false;
        iceCrack.spatialBlend = 0;
        iceCrack.outputAudioMixerGroup = SoundTable.Instance.SoundMixerGroup;
        StartCoroutine(WaitForLevel());
    }

    private IEnumerator WaitForLevel() {
        while (level == null) {
            level = GetComponent<LevelScene>();
            yield return null;
        }
        StartCoroutine(AmbientCrow());
        StartCoroutine(AmbientWind());
        StartCoroutine(AmbientIceCrack());
    }

    private IEnumerator AmbientWind() {
        while (true) {
            playWind2 = !playWind2;
            if (playWind2) {
                AudioClipInfo info = SoundTable.GetClipFromCategory("wind");
                wind2.clip = info.clip;
                StartCoroutine(FadeLoop(wind, 0));
                StartCoroutine(FadeLoop(wind2, info.volume * maxVolume));
            } else {
                AudioClipInfo info = SoundTable.GetClipFromCategory("wind");
                wind.clip = info.clip;
                StartCoroutine(FadeLoop(wind, info.volume * maxVolume));
                StartCoroutine(FadeLoop(wind2, 0));
            }
            for (int i = Random.Range(15, 35); i > 0; i--) {
                yield return wait;
            }
        }
    }

    private IEnumerator FadeLoop(AudioSource loop, float targetVolume) {
        if (!loop.isPlaying) {
            loop.Play();
        }
        while (Mathf.Abs(loop.volume - targetVolume) > 0.0001f) {
            yield return null;
            loop.volume = Mathf.Lerp(loop.volume, targetVolume, Time.deltaTime * 0.8f);
        }

    }

    private IEnumerator AmbientCrow() {
        int longPause = Random.Range(10, 15);
        int shortPause = Random.Range(3, 7);
        int crows = Random.Range(2, 5);
        while (true) {
            while (longPause > 0) {
                yield return wait;
                --longPause;
            }
            while (crows > 0) {
                for(var i = 0;i<shortPause;i++) {
                    yield return wait;
                }
                var info = SoundTable.GetClipFromCategory("crows");
                crow.clip = info.clip;
                crow.volume = info.volume;
                crow.pitch = Random.Range(0.65f, 0.95f);
                crow.Play();
                --crows;
            }
            longPause = Random.Range(30, 45);
            shortPause = Random.Range(4, 8);
            crows = Random.Range(1, 3);
        }
    }

    private IEnumerator AmbientIceCrack() {
        int waitSeconds = 0;
        AudioClipInfo info = SoundTable.GetClip("ice_crack");
        iceCrack.clip = info.clip;
        iceCrack.volume = info.volume;
        while (true) {
            waitSeconds = Random.Range(45, 250);
            while (waitSeconds > 0) {
                --waitSeconds;
                yield return wait;
            }
            if (!level) {
                yield break;
            }
            if (level.LocalPlayer && level.GetWaterDepth(level.LocalPlayer.transform.position) > 1) {
                iceCrack.Play();
            }
        }
    }
}
