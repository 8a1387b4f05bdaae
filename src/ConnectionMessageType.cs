/// <summary>
/// Connection message codes: server codes count up from 0 (0 to 6) and client codes from 500 (500
/// to 505), keeping the ranges apart.
/// </summary>
public enum ConnectionMessageType
{
	MsgServerBegin,
	MsgServerSendInfo,
	MsgServerFailAuthentication,
	MsgServerPassAuthentication,
	MsgServerUpdateWorld,
	MsgServerExiting,
	MsgServerPingResponse,

	MsgClientBegin = 500,
	MsgClientInitiateConnection,
	MsgClientBeginAuthentication,
	MsgClientSendLocalUpdate,
	MsgClientLeavingServer,
	MsgClientPing
}
