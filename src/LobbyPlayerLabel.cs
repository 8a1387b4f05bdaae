using UnityEngine;

public class LobbyPlayerLabel : LabelWithCheckIcon
{
    /// <summary>
    /// The net ID of the player assigned to this label.
    /// </summary>
    public uint playerNetID;
}
