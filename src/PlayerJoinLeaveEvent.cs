/*
 * Callback shape for a player joining or leaving, passing that Player.
 */
using UnityEngine;

public delegate void PlayerJoinLeaveEvent(Player player);
