/*
 * Callback receiving only a Player.PlayerState value, with no Player argument.
 */
using UnityEngine;

public delegate void UserStateChangeEvent(Player.PlayerState state);
