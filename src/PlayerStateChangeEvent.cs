/*
 * Callback passing a Player together with a Player.PlayerState value.
 */
using UnityEngine;

public delegate void PlayerStateChangeEvent(Player player, Player.PlayerState state);
