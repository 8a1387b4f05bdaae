/*
 * Abstract base for lobby back ends. Subclasses implement fetching, creating and joining lobbies,
 * key-value lobby data and the game server address. The base keeps a static instance, shared key
 * names, the connecting popup and IP helpers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public abstract class LobbyManager : MonoBehaviour {
    public static int DEFAULT_PORT = 13300;
    public static int OUT_PORT = 27015;

    public static string HOST_NAME = "hostname";
    public static string MAP = "map";
    public static string GAME_MODE = "gamemode";
    public static string SEASON = "season";
    public static string DAY_TIME = "daytime";
    public static string COMPETITION_TIME = "competitiontime";

    public bool createOnlineServer;
    public bool cancelJoin;

    public HostData SelectedHost {
        get; protected set;
    }
    public HostData currentHost;

    public NorvaDex.PopupScreen connectingPopup;

    private static LobbyManager s_Instance;

    protected Action<List<HostData>> hostsReceivedCallback;

    public abstract bool Initiated {
        get;
        protected set;
    }

    public abstract void FetchLobbies(Action<List<HostData>> hosts);
    public abstract void CreateLobby(HostData hostData);
    public abstract void JoinLobby(HostData host);

    public abstract void SetValue(string key, string val);
    public abstract string GetValue(string key);

    public abstract bool Connected {
        get;
    }

    public abstract void SetGameServer(string ip, int port, object endPoint);
    public abstract bool GetGameServer(out string ip, out int port, out object endPoint);
    public abstract void ShutDown();

    public static uint IPAddressStringToUint(string ip) {
        Debug.Log("IPAddressStringToUint, ip:" + ip);
        var addr = IPAddress.Parse(ip);
        var bytes = addr.GetAddressBytes();
        return BitConverter.ToUInt32(bytes, 0);
    }

    protected LobbyManager() {
        // The most recently constructed manager becomes Instance, replacing any earlier one.
        s_Instance = this;
    }

    private static NetworkDiscovery.HostReceivedEvent vm;

    public static NetworkDiscovery.HostReceivedEvent onHostDataReceived = (data) => {};
    
    public static LobbyManager Instance {
        get {
            return s_Instance;
        }
    }

    /// <summary>
    /// Clears cancelJoin before a new attempt and keeps a reference to the popup.
    /// </summary>
    public virtual void OpenConnectingPopup() {
        cancelJoin = false;
        connectingPopup = NorvaDex.ScreenManager.Instance.PushPopup("PopupProgress", "#POPUP_TITLE_CONNECTING", "#POPUP_CONNECTING", string.Empty);
        // Closing with ok cancels the attempt through CancelConnecting; in either case the
        // reference is cleared, so a closed popup is never used again.
        connectingPopup.OnClose += (ok) => {
            if (ok) {
                CancelConnecting();
            }

            connectingPopup = null;
        };
    }

    /// <summary>
    /// Does nothing in the base class.
    /// </summary>
    public virtual void CancelConnecting() {

    }

    public bool CanRefresh {
        get; protected set ;
    }
    public virtual void RefreshGameTags() {}

    /// <summary>
    /// Returns the first IPv4 address in this machine's host entry, or an empty string when the
    /// host name is empty or no IPv4 address exists.
    /// </summary>
    public static string LocalIPAddress() {
        string ipAddress = string.Empty;
        string hostName = Dns.GetHostName();
        if (string.IsNullOrEmpty(hostName)) {
            Debug.LogError("Empty host name");
            return string.Empty;
        }

        IPHostEntry host = Dns.GetHostEntry(hostName);

        foreach (IPAddress ip in host.AddressList) {
            if (ip.AddressFamily == AddressFamily.InterNetwork) {
                ipAddress = ip.ToString();
                break;
            }
        }

        return ipAddress;
    }
}
