// Stand-in for Unity's UNet NetworkManager (engine host, not rebuilt): host/server/client start and stop, callbacks in Unity's order.
using System.Collections.Generic;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public static string networkSceneName = "";

        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public int maxConnections = 4;
        public uint matchSize = 4;
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public NetworkClient client;
        public NetworkMatch matchMaker;
        public bool isNetworkActive;

        static NetworkManager() { NetHub.Touch(); NetHub.Resetting += () => { singleton = null; networkSceneName = ""; }; }

        // OnStartServer, then listen (127.0.0.1:networkPort) and the internal handlers, then the scene's network objects.
        bool StartServerCore(bool strict)
        {
            if (singleton == null) singleton = this;
            OnStartServer();
            if (!NetworkServer.Open(networkPort, strict)) return false;
            NetworkServer.SetHandler(MsgType.Connect, m => OnServerConnect(m.conn));
            NetworkServer.SetHandler(MsgType.Disconnect, m => OnServerDisconnect(m.conn));
            NetworkServer.SetHandler(MsgType.AddPlayer, ServerAddPlayerMessage);
            NetworkServer.SetHandler(MsgType.RemovePlayer, m =>
            {
                var pc = PlayerController.Take(m.conn.playerControllers, m.ReadMessage<RemovePlayerMessage>().playerControllerId);
                if (pc != null) OnServerRemovePlayer(m.conn, pc);
            });
            isNetworkActive = true;
            NetworkServer.SpawnObjects();
            return true;
        }

        void ServerAddPlayerMessage(NetworkMessage m)
        {
            var msg = m.ReadMessage<AddPlayerMessage>();
            m.conn.isReady = true;
            m.conn.addPlayerExtra = msg.msgData;
            try
            {
                if (msg.msgData != null && msg.msgData.Length > 0) OnServerAddPlayer(m.conn, msg.playerControllerId, new NetworkReader(msg.msgData));
                else OnServerAddPlayer(m.conn, msg.playerControllerId);
            }
            finally { m.conn.addPlayerExtra = null; }
        }

        void RegisterClientHandlers(NetworkClient c)
        {
            c.SetHandler(MsgType.Connect, m => OnClientConnect(m.conn));
            c.SetHandler(MsgType.Disconnect, m => OnClientDisconnect(m.conn));
            c.SetHandler(MsgType.Error, m => OnClientError(m.conn, m.ReadMessage<ErrorMessage>().errorCode));
        }

        public bool StartServer() => StartServerCore(true);

        public NetworkClient StartHost()
        {
            if (!StartServerCore(false)) return null;
            client = ClientScene.ConnectLocalServer();
            RegisterClientHandlers(client);
            OnStartClient(client);
            return client;
        }

        public NetworkClient StartClient()
        {
            if (singleton == null) singleton = this;
            client = new NetworkClient();
            RegisterClientHandlers(client);
            client.Connect(networkAddress, networkPort);
            OnStartClient(client);
            isNetworkActive = true;
            return client;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
            isNetworkActive = false;
        }

        public void StopClient()
        {
            OnStopClient();
            if (client != null)
            {
                client.Disconnect();
                client.Shutdown();
                client = null;
            }
            ClientScene.DestroyAllClientObjects();
            isNetworkActive = NetworkServer.active;
        }

        public bool IsClientConnected() => client != null && client.isConnected;

        public virtual void ServerChangeScene(string newSceneName) => networkSceneName = newSceneName;

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopClient() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayersForConnection(conn);
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId) => AddPlayerFromPrefab(conn, playerControllerId);
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) => AddPlayerFromPrefab(conn, playerControllerId);
        public virtual void OnServerRemovePlayer(NetworkConnection conn, PlayerController player)
        {
            if (player.gameObject != null) NetworkServer.Destroy(player.gameObject);
        }
        public virtual void OnServerError(NetworkConnection conn, int errorCode) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) => StopClient();
        public virtual void OnClientError(NetworkConnection conn, int errorCode) { }
        public virtual void OnClientSceneChanged(NetworkConnection conn) { }

        void AddPlayerFromPrefab(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager."); return; }
            NetworkServer.AddPlayerForConnection(conn, (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity), playerControllerId);
        }
    }
}
