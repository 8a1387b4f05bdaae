/*
 * Drives the online chat panel. Chat messages arrive through the static
 * MyNetworkManager.onChatReceive and are drawn into a fixed ring of reusable line objects. Typed
 * input goes back out through SendChatMessage. When hide is set, the field and input fade in on
 * new messages, hover, the accept key or selection, and fade out after the configured timeout; the
 * event handlers and the FadeField coroutine share state and fadeOutTimer to do this. Selecting
 * the input turns game key bindings off a frame later, deselecting turns them back on, and Tab
 * cycles player names into /kick commands.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NorvaDex;

public class ChatField : MonoBehaviour {
    private const int MAX_CHAT_LINES = 128;
    private const int MAX_LINE_LENGTH = 256;
    /// <summary>
    /// Not const, because SetFadeTime overwrites it with Configure.Instance.ChatTimeout on Start,
    /// on enable and whenever settings are saved.
    /// </summary>
    private float CHAT_HIDE_TIME = 10f;

    private enum ChatState {
        Hidden,
        Hover,
        Active
    }
    /// <summary>
    /// Hidden means faded out or fading, Hover means the pointer is over the field, and Active
    /// means the input is selected; FadeField sets Hidden only once its fade-out finishes.
    /// </summary>
    private ChatState state;

    public InputField chatInput;
    public Transform content;
    public GameObject linePrefab;
    [Space(10)]
    public bool hide;
    public bool keepFocus;

    public Scrollbar chatScrollbar;

    public CanvasGroup activeBG;
    public CanvasGroup inactiveBG;

    //chatfield
    public GameObject chatField;
    private CanvasGroup chatFieldCanvas;
    private Coroutine fadeInputCoroutine;
    private Coroutine fadeFieldCoroutine;
    private bool hovering;

    //chatlines
    private GameObject[] chatLines = new GameObject[MAX_CHAT_LINES];
    /// <summary>
    /// Slot the next message is written into; it wraps to 0 after MAX_CHAT_LINES, so the 129th
    /// message reuses the object created for the first.
    /// </summary>
    private int currentChatIndex;

    private CanvasGroup inputCanvasGroup;

    /// <summary>
    /// Input text captured on the last non-Tab key press; Tab completion appends names to this
    /// instead of to the current text.
    /// </summary>
    private string prevInput = string.Empty;
    /// <summary>
    /// Seconds FadeField still waits at full alpha before fading out; float.MaxValue holds the
    /// field visible while it is hovered or active.
    /// </summary>
    private float fadeOutTimer;

    /// <summary>
    /// Persists between Tab presses so each press moves to the next entry of the player list.
    /// </summary>
    private int playerIndex;

    /// <summary>
    /// Set when accept ends an edit and cleared at the end of that frame, so OnEnterPressed for the
    /// same key press does not reselect the input.
    /// </summary>
    private bool enterPressedThisFrame;

    ///**** CHAT LOGIC ****///
    private void AddLine(ChatMessage message) {
        // Once the ring has wrapped, the slot already holds an object; moving it to the last
        // sibling makes the recycled oldest line show as the newest.
        GameObject chatLineObj = chatLines[currentChatIndex];
        if (!chatLineObj) {
            chatLineObj = Instantiate(linePrefab);
            chatLineObj.transform.SetParent(content, false);
            chatLines[currentChatIndex] = chatLineObj;
        } else {
            chatLineObj.transform.SetAsLastSibling();
        }

        ChatLine line = chatLineObj.GetComponent<ChatLine>();
        line.SetMessage(message.sender, message.message, message.type);
        
        //show message, fade it away
        if (!Configure.Instance.VR && state == ChatState.Hidden && gameObject.activeInHierarchy) {
            if (fadeFieldCoroutine != null) {
                StopCoroutine(fadeFieldCoroutine);
            }
            fadeFieldCoroutine = StartCoroutine(FadeField());
            // Setting the timer after starting the coroutine still works, because FadeField reads
            // it only after its fade-in loop has yielded.
            fadeOutTimer = CHAT_HIDE_TIME;
        }

        currentChatIndex++;
        if (currentChatIndex >= MAX_CHAT_LINES) {
            currentChatIndex = 0;
        }
    }

    ///**** UNITY ****///
    private void Awake() {
        // Offline, the object is disabled before it subscribes to chat or touches the input.
        if (!Configure.Instance.IsOnline) {
            gameObject.SetActive(false);
            return;
        }

        //only so we don't have to clear it ourselves in editor
        for (int i = 0; i < content.childCount; i++) {
            Destroy(content.GetChild(i).gameObject);
        }

        // The event is static, so OnDestroy must remove this handler or it would keep firing on a
        // destroyed panel.
        MyNetworkManager.onChatReceive += AddLine;

        if (chatField) {
            InitChatField();
        }

        InitChatInput();
    }

    private readonly WaitForEndOfFrame wait = new WaitForEndOfFrame();

    private void Start() {
        SetFadeTime();
    }

    private void OnEnable() {
        KeyBindings.Instance.GetKey("accept").onTriggered += OnEnterPressed;
        SettingsBase.onSettingsSaved += SetFadeTime;
        SetFadeTime();
    }
    private void OnDisable() {
        KeyBindings.Instance.GetKey("accept").onTriggered -= OnEnterPressed;
        SettingsBase.onSettingsSaved -= SetFadeTime;
    }
    private void SetFadeTime() {
        CHAT_HIDE_TIME = Configure.Instance.ChatTimeout;
    }

    /// <summary>
    /// Only with hide set does the field get its fading canvas group and triggers; without it
    /// chatFieldCanvas stays null and FadeField exits before using it.
    /// </summary>
    private void InitChatField() {
        if (!hide) {
            return;
        }

        if(Configure.Instance.VR) {

        } else {
            // A Selectable lets a click select the field, which raises the Select and Deselect
            // triggers added below.
            chatField.AddComponent<Selectable>();
            EventTrigger trigger = chatField.AddComponent<EventTrigger>();

            chatFieldCanvas = chatField.AddComponent<CanvasGroup>();
            chatFieldCanvas.alpha = 0f;

            trigger.AddEvent(EventTriggerType.PointerEnter, OnFieldHover);
            trigger.AddEvent(EventTriggerType.PointerExit, OnFieldHoverEnd);
            trigger.AddEvent(EventTriggerType.Select, OnInputSelected);
            trigger.AddEvent(EventTriggerType.Deselect, OnInputDeselected);
        }
    }

    private void InitChatInput() {
        if (activeBG) {
            // When an active background exists, its child scrollbar replaces whatever
            // chatScrollbar was assigned.
            chatScrollbar = activeBG.GetComponentInChildren<Scrollbar>();
        }

        chatInput.characterLimit = MAX_LINE_LENGTH;
        // Every end of edit goes to OnEndEdit, which filters out those not caused by the escape or
        // accept key.
        chatInput.onEndEdit.AddListener((asd) => OnEndEdit(asd));

        if (hide) {
            inputCanvasGroup = chatInput.gameObject.AddComponent<CanvasGroup>();
            inputCanvasGroup.alpha = 0f;

            if (chatScrollbar) {
                // While hidden, the scrollbar ignores input until hover or selection enables it.
                chatScrollbar.interactable = false;

                EventTrigger trigger = chatScrollbar.gameObject.AddComponent<EventTrigger>();
                trigger.AddEvent(EventTriggerType.Select, OnInputSelected);
                trigger.AddEvent(EventTriggerType.Deselect, OnInputDeselected);
            }

            //hide bg
            if (fadeInputCoroutine != null) {
                StopCoroutine(fadeInputCoroutine);
            }
            fadeInputCoroutine = StartCoroutine(FadeChatBG(0));
        }

        EventTrigger triggerIcon = chatInput.gameObject.AddComponent<EventTrigger>();
        triggerIcon.AddEvent(EventTriggerType.Select, OnInputSelected);
        triggerIcon.AddEvent(EventTriggerType.Deselect, OnInputDeselected);

        // UpdateSelected fires every frame while the input is selected, which gives InputUpdate a
        // per-frame Tab check.
        triggerIcon.AddEvent(EventTriggerType.UpdateSelected, InputUpdate);
    }

    ///**** UI ****///
    private void OnFieldHover(BaseEventData data) {
        if (hide && chatScrollbar) {
            chatScrollbar.interactable = true;
        }

        hovering = true;
        // Holds the field open while the pointer stays over it; OnFieldHoverEnd or deselection
        // later sets the real timeout.
        fadeOutTimer = float.MaxValue;

        // Active is left untouched, so hovering over a selected input does not downgrade its
        // state.
        if (state == ChatState.Hidden) {
            state = ChatState.Hover;
        }
        if (fadeFieldCoroutine != null) {
            StopCoroutine(fadeFieldCoroutine);
        }
        fadeFieldCoroutine = StartCoroutine(FadeField());
    }

    private void OnFieldHoverEnd(BaseEventData data) {
        hovering = false;

        if (state == ChatState.Hover) { //timer is maxvalue in active state will be overwritten when input is deselecting
            fadeOutTimer = CHAT_HIDE_TIME;
        }
    }

    /// <summary>
    /// Fades the field in at 3 alpha per second (about a third of a second from 0), counts
    /// fadeOutTimer down, then fades out and marks the chat Hidden. Callers stop the previous run
    /// before starting a new one so that only one instance drives the alpha.
    /// </summary>
    private System.Collections.IEnumerator FadeField() {
        if (!hide || Configure.Instance.VR) {
            yield break;
        }

        while (chatFieldCanvas.alpha < 1f) {
            chatFieldCanvas.alpha = Mathf.Clamp01(chatFieldCanvas.alpha + Time.deltaTime * 3f);
            yield return null;
        }

        while (fadeOutTimer > 0f) {
            fadeOutTimer -= Time.deltaTime;
            yield return null;
        }

        while (chatFieldCanvas.alpha > 0f) {
            chatFieldCanvas.alpha = Mathf.Clamp01(chatFieldCanvas.alpha - Time.deltaTime * 3f);
            yield return null;
        }

        state = ChatState.Hidden;
    }

    private void InputUpdate(BaseEventData data) {
        if (Input.GetKeyDown(KeyCode.Tab)) {
            // Completion needs a command word and a space: "/kick" alone splits into one part and
            // is ignored, while "/kick " gives two parts.
            var split = chatInput.text.Split(' ');

            if (split.Length <= 1) {
                Debug.Log("Split array too short");
                return;
            }

            if (split[0].Trim().ToUpper().StartsWith("/KICK")) {
                // The index advances before use and wraps to 0 at the end of the list, so repeated
                // presses cycle through every player.
                playerIndex++;

                OnlinePlayerManager[] players = ((MyNetworkManager)MyNetworkManager.singleton).PlayerList;

                if (playerIndex >= players.Length) {
                    playerIndex = 0;
                }

                string pname = players[playerIndex].Name;

                // Built from prevInput rather than the current text, so the name from a previous
                // Tab gets replaced. Example: with prevInput "/kick " and players A, B, the first
                // Tab gives "/kick B" and the second "/kick A".
                chatInput.text = prevInput + pname;
                chatInput.selectionAnchorPosition = chatInput.text.Length;
            }

        } else if (Input.anyKeyDown) {
            prevInput = chatInput.text;
        }
    }

    private void OnInputSelected(BaseEventData data) {
        StartCoroutine(OverrideKeysAfterFrame(false));
        fadeOutTimer = float.MaxValue;
        // Selection overrides hover, and the float.MaxValue timer keeps the field shown until the
        // input is deselected.
        state = ChatState.Active;

        if (hide) {
            // The input snaps to visible at once; only the backgrounds fade.
            inputCanvasGroup.alpha = 1f;

            if (chatScrollbar) {
                chatScrollbar.interactable = true;
            }

            //fade in bg
            if (fadeInputCoroutine != null) {
                StopCoroutine(fadeInputCoroutine);
            }
            if (fadeFieldCoroutine != null) {
                StopCoroutine(fadeFieldCoroutine);
            }
            fadeInputCoroutine = StartCoroutine(FadeChatBG(1f));
            fadeFieldCoroutine = StartCoroutine(FadeField());
        }
    }

    private void OnInputDeselected(BaseEventData data) {
        StartCoroutine(OverrideKeysAfterFrame(true));

        if (hide) {
            // If the pointer is still over the field, the chat stays in Hover with the timer held;
            // otherwise the normal timeout countdown starts.
            if (hovering) {
                state = ChatState.Hover;
            } else {
                state = ChatState.Hidden;
                fadeOutTimer = CHAT_HIDE_TIME;
            }

            inputCanvasGroup.alpha = 0f;

            //hide bg
            if (fadeInputCoroutine != null) {
                StopCoroutine(fadeInputCoroutine);
            }
            fadeInputCoroutine = StartCoroutine(FadeChatBG(0f));
        }
    }

    /// <summary>
    /// Waits one frame, so the handler that asked for the change finishes its frame with the old
    /// key state.
    /// </summary>
    private System.Collections.IEnumerator OverrideKeysAfterFrame(bool keysEnabled) {
        yield return null;
        KeyBindings.Instance.EnableKeys(keysEnabled);
    }

    /// <summary>
    /// Lerps activeBG from its current alpha to the target over about a third of a second while
    /// inactiveBG shows the complement; for example, halfway from 0 to 1 both are 0.5. Clamp01
    /// makes the timer reach exactly 1, which ends the loop.
    /// </summary>
    private System.Collections.IEnumerator FadeChatBG(float alpha) {
        if (!activeBG) {
            yield break;
        }

        float start = activeBG.alpha;
        float timer = 0f;

        while (timer != 1f) {
            timer = Mathf.Clamp01(timer + Time.deltaTime * 3f);
            activeBG.alpha = Mathf.Lerp(start, alpha, timer);
            inactiveBG.alpha = 1f - activeBG.alpha;
            yield return null;
        }
    }

    /// <summary>
    /// Runs on every accept press, but skips opening when the input is already selected, when this
    /// same press just ended an edit, or when key bindings are disabled.
    /// </summary>
    private void OnEnterPressed() {
        if (ScreenManager.Instance.EventSystem.currentSelectedGameObject != chatInput.gameObject
            && !enterPressedThisFrame
            && KeyBindings.Instance.KeysEnabled) { //dont open chat when playmode is triggering it

            // Fades the hidden field in first; the Select trigger fired by the selection below
            // then sets Active.
            if (!Configure.Instance.VR && hide && state == ChatState.Hidden) {
                if (fadeFieldCoroutine != null) {
                    StopCoroutine(fadeFieldCoroutine);
                }
                fadeFieldCoroutine = StartCoroutine(FadeField());
            }

            ScreenManager.Instance.EventSystem.SetSelectedGameObject(chatInput.gameObject);
        }
    }

    private void OnEndEdit(string msg) {
        // onEndEdit also fires when focus is lost by clicking elsewhere, so only an escape or
        // accept press in this frame gets past here.
        if (Input.GetKeyDown(KeyBindings.Instance.GetKeyCode("escape"))) {
            chatInput.text = string.Empty;
            msg = string.Empty;
            chatInput.OnDeselect(new BaseEventData(ScreenManager.Instance.EventSystem));
        } else if (!Input.GetKeyDown(KeyBindings.Instance.GetKeyCode("accept"))) {
            return;
        }
        
        //if not key pressed, dont send! we can also have clicked outside of the chat
        enterPressedThisFrame = true;
        StartCoroutine(SetEnterPressed());

        msg = msg.Trim();

        if (keepFocus) { //select again if we wish to keep focus on chat, example if client manager
            StartCoroutine(RegainInputFocus());
        } else if (!ScreenManager.Instance.EventSystem.alreadySelecting) {
            ScreenManager.Instance.EventSystem.SetSelectedGameObject(null); //remove focus if keep focus is not enabled
        }

        // Blank or whitespace-only input is not sent, but the focus handling above has already
        // run.
        if (string.IsNullOrEmpty(msg)) {
            return;
        }

        ((MyNetworkManager)MyNetworkManager.singleton).SendChatMessage(msg, ChatMessageType.Chat);

        chatInput.text = string.Empty;

        chatScrollbar.value = 0f;
    }

    private System.Collections.IEnumerator SetEnterPressed() {
        yield return wait;
        enterPressedThisFrame = false;
    }

    /// <summary>
    /// Retries each frame until the event system is free, then selects the input and simulates a
    /// click so it becomes focused; it exits at once if the input is already selected and focused.
    /// </summary>
    private System.Collections.IEnumerator RegainInputFocus() {
        while (ScreenManager.Instance.EventSystem.currentSelectedGameObject != chatInput.gameObject || !chatInput.isFocused) {
            if (!ScreenManager.Instance.EventSystem.alreadySelecting) {
                ScreenManager.Instance.EventSystem.SetSelectedGameObject(chatInput.gameObject);
                chatInput.OnPointerClick(new PointerEventData(ScreenManager.Instance.EventSystem));
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Turns key bindings back on in case the panel is destroyed while the selected input had them
    /// disabled.
    /// </summary>
    private void OnDestroy() {
        KeyBindings.Instance.EnableKeys(true);
        MyNetworkManager.onChatReceive -= AddLine;
    }
}
