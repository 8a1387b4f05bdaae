// Stand-in for the Steamworks.NET wrapper: Steam is never running here, so every call answers "not available" or a default and no callback fires.
using System;

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static explicit operator ulong(CSteamID id) { return id.m_SteamID; }
        public static explicit operator CSteamID(ulong id) { return new CSteamID(id); }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public struct HAuthTicket : IEquatable<HAuthTicket>
    {
        public static readonly HAuthTicket Invalid = new HAuthTicket(0);
        public uint m_HAuthTicket;
        public HAuthTicket(uint value) { m_HAuthTicket = value; }
        public static bool operator ==(HAuthTicket a, HAuthTicket b) { return a.m_HAuthTicket == b.m_HAuthTicket; }
        public static bool operator !=(HAuthTicket a, HAuthTicket b) { return a.m_HAuthTicket != b.m_HAuthTicket; }
        public bool Equals(HAuthTicket other) { return this == other; }
        public override bool Equals(object obj) { return obj is HAuthTicket t && this == t; }
        public override int GetHashCode() { return m_HAuthTicket.GetHashCode(); }
        public override string ToString() { return m_HAuthTicket.ToString(); }
    }

    public struct HServerListRequest
    {
        public IntPtr m_HServerListRequest;
        public override string ToString() { return m_HServerListRequest.ToString(); }
    }

    public struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }
    public enum EServerMode { eServerModeInvalid, eServerModeNoAuthentication, eServerModeAuthentication, eServerModeAuthenticationAndSecure }
    public enum EBeginAuthSessionResult { k_EBeginAuthSessionResultOK, k_EBeginAuthSessionResultInvalidTicket }
    public enum EAuthSessionResponse { k_EAuthSessionResponseOK, k_EAuthSessionResponseUserNotConnectedToSteam }
    public enum EP2PSend { k_EP2PSendUnreliable, k_EP2PSendUnreliableNoDelay, k_EP2PSendReliable, k_EP2PSendReliableWithBuffering }
    public enum EMatchMakingServerResponse { eServerResponded, eServerFailedToRespond, eNoServersListedOnMasterServer }

    public struct SteamServersConnected_t { }
    public struct SteamServerConnectFailure_t { public EResult m_eResult; }
    public struct SteamServersDisconnected_t { public EResult m_eResult; }
    public struct GSPolicyResponse_t { }
    public struct ValidateAuthTicketResponse_t { public CSteamID m_SteamID; public EAuthSessionResponse m_eAuthSessionResponse; public CSteamID m_OwnerSteamID; }
    public struct P2PSessionRequest_t { public CSteamID m_steamIDRemote; }
    public struct P2PSessionConnectFail_t { public CSteamID m_steamIDRemote; }
    public struct GetAuthSessionTicketResponse_t { public HAuthTicket m_hAuthTicket; public EResult m_eResult; }
    public struct UserStatsReceived_t
    {
        public const int k_iCallback = 1101;
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(); }
        public static Callback<T> CreateGameServer(DispatchDelegate func) { return new Callback<T>(); }
    }

    public struct MatchMakingKeyValuePair_t { public string m_szKey; public string m_szValue; }

    public struct servernetadr_t
    {
        public uint GetIP() { return 0; }
    }

    public class gameserveritem_t
    {
        public servernetadr_t m_NetAdr;
        public int m_nPing;
        public int m_nMaxPlayers;
        public int m_nServerVersion;
        public CSteamID m_steamID;
        public string GetGameDescription() { return string.Empty; }
        public string GetMap() { return string.Empty; }
        public string GetGameTags() { return string.Empty; }
        public string GetServerName() { return string.Empty; }
    }

    public class ISteamMatchmakingServerListResponse
    {
        public delegate void ServerResponded(HServerListRequest hRequest, int iServer);
        public delegate void ServerFailedToRespond(HServerListRequest hRequest, int iServer);
        public delegate void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response);
        public ISteamMatchmakingServerListResponse(ServerResponded onServerResponded, ServerFailedToRespond onServerFailedToRespond, RefreshComplete onRefreshComplete) { }
    }

    public static class GameServer
    {
        public static bool Init(uint unIP, ushort usSteamPort, ushort usGamePort, ushort usQueryPort, EServerMode eServerMode, string pchVersionString) { return false; }
        public static void Shutdown() { }
        public static void RunCallbacks() { }
    }

    public static class SteamGameServer
    {
        public static void SetModDir(string pszModDir) { }
        public static void SetProduct(string pszProduct) { }
        public static void SetGameDescription(string pszGameDescription) { }
        public static void SetGameTags(string pchGameTags) { }
        public static void LogOnAnonymous() { }
        public static void EnableHeartbeats(bool bActive) { }
        public static void LogOff() { }
        public static bool BUpdateUserData(CSteamID steamIDUser, string pchPlayerName, uint uScore) { return false; }
        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID) { return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket; }
        public static void EndAuthSession(CSteamID steamID) { }
        public static uint GetPublicIP() { return 0; }
        public static CSteamID GetSteamID() { return default(CSteamID); }
        public static void SetDedicatedServer(bool bDedicated) { }
        public static void SetMaxPlayerCount(int cPlayersMax) { }
        public static void SetPasswordProtected(bool bPasswordProtected) { }
        public static void SetServerName(string pszServerName) { }
        public static void SetBotPlayerCount(int cBotplayers) { }
        public static void SetMapName(string pszMapName) { }
    }

    public static class SteamGameServerNetworking
    {
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0) { pcubMsgSize = 0; return false; }
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0) { pcubMsgSize = 0; psteamIDRemote = default(CSteamID); return false; }
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0) { return false; }
        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote) { return false; }
    }

    public static class SteamNetworking
    {
        public static bool IsP2PPacketAvailable(out uint pcubMsgSize, int nChannel = 0) { pcubMsgSize = 0; return false; }
        public static bool ReadP2PPacket(byte[] pubDest, uint cubDest, out uint pcubMsgSize, out CSteamID psteamIDRemote, int nChannel = 0) { pcubMsgSize = 0; psteamIDRemote = default(CSteamID); return false; }
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0) { return false; }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return default(CSteamID); }
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket) { pcbTicket = 0; return HAuthTicket.Invalid; }
        public static void CancelAuthTicket(HAuthTicket hAuthTicket) { }
    }

    public static class SteamMatchmakingServers
    {
        public static HServerListRequest RequestInternetServerList(AppId_t iApp, MatchMakingKeyValuePair_t[] ppchFilters, uint nFilters, ISteamMatchmakingServerListResponse pRequestServersResponse) { return default(HServerListRequest); }
        public static HServerListRequest RequestLANServerList(AppId_t iApp, ISteamMatchmakingServerListResponse pRequestServersResponse) { return default(HServerListRequest); }
        public static gameserveritem_t GetServerDetails(HServerListRequest hRequest, int iServer) { return new gameserveritem_t(); }
        public static void CancelQuery(HServerListRequest hRequest) { }
        public static void ReleaseRequest(HServerListRequest hServerListRequest) { }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID() { return default(AppId_t); }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool SetStat(string pchName, int nData) { return false; }
        public static bool SetStat(string pchName, float fData) { return false; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) { return false; }
        public static bool StoreStats() { return false; }
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress) { return false; }
    }
}
