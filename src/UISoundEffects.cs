/*
 * Plays interface sounds through one scene-wide instance that owns three non-positional audio
 * sources routed to the UI mixer group. Callers pass one of the clip name constants, and
 * SoundTable looks it up to get the clip and its volume. The sources take turns, so up to three
 * sounds can overlap. A second instance removes itself in Awake, and Instance returns null once
 * the owner is destroyed.
 */
using UnityEngine;

public class UISoundEffects : MonoBehaviour
{
    private const int AUDIO_SOURCE_COUNT = 3;

    public const string CLIP_MENU_BUTTON = "general_menu_1";

    public const string CLIP_MENU_BUTTON_MINOR = "general_menu_2";

    public const string CLIP_MENU_CHANGE = "general_menu_change_1";
    public const string CLIP_MENU_CHANGE_START = "general_menu_change_1_start";
    public const string CLIP_MENU_CHANGE_END = "general_menu_change_1_end";

    public const string CLIP_MENU_ROLLOVER = "menu_rollover";

    public const string CLIP_TIMER = "timer_beep_1";

    public const string CLIP_RESULT_COINS = "results_coins";
    public const string CLIP_RESULT_LIST = "results_name_list";
    public const string CLIP_RESULT_TROPHY = "results_trophy";

    public const string CLIP_STORE_BUY = "store_buy";
    public const string CLIP_STORE_EQUIP = "store_equip";

    public const string CLIP_MARKET_SELL = "fish_sell";

    public const string CLIP_OUT_OF_BOUNDS = "return_game_area";

    public const string CLIP_COUNTDOWN = "countdown_beep";
    public const string CLIP_COUNTDOWN_END = "countdown_end";

    private static UISoundEffects instance;

    public static UISoundEffects Instance
    {
        get
        {
            return instance;
        }
    }

    AudioSource[] audioSources;
    /// <summary>
    /// Index of the source the next sound plays on; it stays between 0 and AUDIO_SOURCE_COUNT - 1.
    /// </summary>
    int nextAudioSrc;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            // Only this component is destroyed, not its GameObject.
            Destroy(this);
            return;
        }
        instance = this;
    }

    void Start()
    {
        audioSources = new AudioSource[AUDIO_SOURCE_COUNT];
        for (int i = 0; i < AUDIO_SOURCE_COUNT; i++)
        {
            audioSources[i] = gameObject.AddComponent<AudioSource>();
            audioSources[i].playOnAwake = false;
            // A spatialBlend of 0 plays the sound fully in 2D, whatever the listener's position.
            audioSources[i].spatialBlend = 0;
            audioSources[i].rolloffMode = AudioRolloffMode.Linear;
            audioSources[i].outputAudioMixerGroup = SoundTable.Instance.UIMixerGroup;
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Null or empty clip names are ignored. With forcePlay the sound goes to the next source in
    /// turn and cuts off whatever that source was playing. Without it the first idle source is
    /// used, and the sound is dropped if all three are busy.
    /// </summary>
    public void PlayOneShot(string clip, bool forcePlay = true)
    {
        if (string.IsNullOrEmpty(clip))
        {
            return;
        }


        if (!forcePlay)
        {
            bool sourceFound = false;
            for (int i = 0; i < AUDIO_SOURCE_COUNT; i++)
            {
                if (!audioSources[i].isPlaying)
                {
                    // With sources 0 and 1 busy and source 2 idle, the sound plays on source 2 and
                    // the next pick becomes source 0.
                    nextAudioSrc = i;
                    sourceFound = true;
                    break;
                }
            }

            if (!sourceFound)
            {
                return;
            }

        }

        
        if (audioSources[nextAudioSrc].isPlaying)
        {
            audioSources[nextAudioSrc].Stop();
        }
        AudioClipInfo tmp = SoundTable.GetClip(clip);
        audioSources[nextAudioSrc].PlayOneShot(tmp.clip, tmp.volume);

        nextAudioSrc++;
        if (nextAudioSrc >= AUDIO_SOURCE_COUNT)
        {
            nextAudioSrc = 0;
        }
    }
}
