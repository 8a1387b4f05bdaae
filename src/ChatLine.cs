/*
 * Renders one chat line as rich text. It colours a chat message's sender and body, or a whole info
 * message, with hex colours converted once from the inspector colours in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ChatLine : MonoBehaviour {

    public ChatMessageType myType;

    [SerializeField] private Text messageLabel;
    [SerializeField] private string sender;
    [SerializeField] private string message;

    private string str_nameColor;
    private string str_chatColor;
    private string str_msgColor;

    [Header("Chat message")]
    public Color chatColor;
    public Color nameColor;
    [Header("Info message")]
    public Color msgColor;

    //convert color to hex at awake
    private void Awake() {
        // The conversion runs once, and a set str_nameColor marks it done.
        if (string.IsNullOrEmpty(str_nameColor)) {
            str_chatColor = chatColor.ToHex();
            str_nameColor = nameColor.ToHex();
            str_msgColor = msgColor.ToHex();
        }
    }

    public void SetMessage(string sender, string message, ChatMessageType type) {
        this.message = message;
        this.sender = sender;

        switch (type) {
            case ChatMessageType.Chat:
                // Example: sender "Ann" and message "hi" give "<color=N>Ann:</color>
                // <color=C>hi</color>", where N and C are the hex strings.
                messageLabel.text = string.Format("<color={0}>{1}:</color> <color={2}>{3}</color>", str_nameColor, this.sender, str_chatColor, this.message);
                break;
            // Join, leave and every other type show only the message in the info colour; the
            // sender is stored but not displayed.
            case ChatMessageType.Info_PlayerJoin:
            case ChatMessageType.Info_PlayerLeft:
                messageLabel.text = string.Format("<color={0}>{1}</color>", str_msgColor, this.message);
                break;
            default:
                messageLabel.text = string.Format("<color={0}>{1}</color>", str_msgColor, this.message);
                break;
        }
    }
}
