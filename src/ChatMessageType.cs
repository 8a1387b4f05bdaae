/*
 * Kinds of chat message (ChatMessage.type) and the network message ids the game sends. Chat is
 * both: chat messages of every kind travel on its id. The Protected_ ids carry the game's own
 * messages, with the numbers NetMessageType gives them; the competition request and the setup sent
 * back share one id, one each way.
 */
public enum ChatMessageType
{
	Announcement,
	Command,
	GotFish,
	Info_PlayerJoin,
	Info_PlayerLeft,
	Protected_START_GAME = NetMessageType.START_COMPETITION,
	Protected_CHECK_COMPETITION_STARTED = NetMessageType.SERVER_COMPETITION_STARTED,
	Protected_COMPETITION_NOT_STARTED = NetMessageType.CLIENT_COMPETITION_NOT_STARTED,
	Chat = NetMessageType.CHAT,
	Protected_CLIENT_SYNC = NetMessageType.CLIENT_PLAYER_NEED_SYNCING,
	Protected_SYNC_CAUGHTFISHES = NetMessageType.SYNC_CAUGHT_FISHES,
	Protected_SYNC_PLAYERANIMATIONS = NetMessageType.SYNC_PLAYER_ANIMATIONS,
	Protected_EQUIP_ITEM = NetMessageType.EQUIP_ITEM,
	Protected_LOBBYSTATE_CHANGED = NetMessageType.LOBBY_PLAYER_READY,
	Protected_REQUEST_COMPETITION = NetMessageType.COMPETITION_SETUP_CHANGE,
	Protected_COMPETITION_SETUP = NetMessageType.COMPETITION_SETUP_CHANGE,
	Protected_CONFIRM_PASSWORD = NetMessageType.CONFIRM_PASSWORD,
	Protected_CONFIRM_VERSION = NetMessageType.CONFIRM_VERSION
}
