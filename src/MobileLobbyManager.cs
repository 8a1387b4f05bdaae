/*
 * A lobby back end with no lobby service: fetching, values and the game server are empty stubs,
 * and Connected is always false. Joining points the UNet NetworkManager straight at the host's
 * address and port and starts a client.
 */
using System;
using System.Collections.Generic;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;

public class MobileLobbyManager : LobbyManager {
    private bool initiated;
    
    public override bool Connected {
        get {
            return false;
        }
    }

    public override bool Initiated {
        get {
            return initiated;
        }
        protected set {
            initiated = value;
        }
    }

    
    public override void CreateLobby(HostData hostData) {
        // Creating only marks the manager as initiated, and ShutDown clears that flag.
        initiated = true;
    }

    public override void FetchLobbies(Action<List<HostData>> hosts) {
    }

    public override bool GetGameServer(out string ip, out int port, out object endPoint) {
        ip = string.Empty;
        port = 0;
        endPoint = null;

        return false;
    }

    public override string GetValue(string key) {
        return string.Empty;
    }

    public override void JoinLobby(HostData host) {
        Debug.Log("Trying to join lobby " + host.ToStringExtended());
        Debug.Log("NetworkManager [" + NetworkManager.singleton + "]");
        // The popup opens before StartClient so it is already showing while the connection is
        // attempted.
        OpenConnectingPopup();
        NetworkManager.singleton.networkAddress = host.ip;
        NetworkManager.singleton.networkPort = host.port;
        NetworkManager.singleton.StartClient();
    }

    public override void SetGameServer(string ip, int port, object endPoint) {
    }

    public override void SetValue(string key, string val) {
        
    }

    public override void ShutDown() {
        initiated = false;
    }
}
