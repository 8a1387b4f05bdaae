/*
 * Holds the short message IDs for this game's custom UNET messages; they sit above UNET's built-in
 * message types, so any new ID must stay unique and above that range.
 */
using UnityEngine;

public class NetMessageType
{
    public const short START_COMPETITION = 201;
    public const short REPLACE_SCENE = 202;
    public const short SERVER_COMPETITION_STARTED = 203;
    public const short CLIENT_COMPETITION_NOT_STARTED = 204;
    public const short CHAT = 205;
    public const short CLIENT_PLAYER_NEED_SYNCING = 206;
    public const short SYNC_CAUGHT_FISHES = 207;
    public const short SYNC_PLAYER_ANIMATIONS = 208;
    public const short EQUIP_ITEM = 209;
    public const short COMPETITION_END = 210;
    public const short LOBBY_PLAYER_READY = 211;
    public const short COMPETITION_SETUP_CHANGE = 212;
    public const short SYNC_COMPETITION_TIME = 213;
    public const short CONFIRM_PASSWORD = 214;
    public const short CONFIRM_VERSION = 215;
}
