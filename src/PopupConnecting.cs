using UnityEngine;
using NorvaDex;

/// <summary>
/// Popup for connecting to a server
/// </summary>
public class PopupConnecting : NorvaDex.PopupScreen
{
    /// <summary>
    /// Called when back button pushed
    /// </summary>
    public override void OnBackButton()
    {
        // do nothing
    }
}
