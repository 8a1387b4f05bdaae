// Stand-in for Unity's UNet NetworkClient and ClientScene (engine host, not rebuilt): local host client, loopback TCP client,
// spawned and destroyed objects, SyncVar updates and client RPCs from the server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    public class NetworkClient
    {
        public static List<NetworkClient> allClients { get; } = new List<NetworkClient>();
        public static bool active => allClients.Count > 0;

        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public NetworkConnection connection { get; private set; }
        public bool isConnected { get; private set; }
        public string serverIp { get; private set; } = "";
        public int serverPort { get; private set; }
        internal bool isLocal;

        static NetworkClient() { NetHub.Touch(); NetHub.Resetting += () => { ShutdownAll(); ClientScene.objects.Clear(); ClientScene.localClientConnection = null; }; }

        public NetworkClient()
        {
            allClients.Add(this);
            handlers[MsgType.ObjectSpawn] = ClientScene.OnObjectSpawn;
            handlers[MsgType.ObjectDestroy] = ClientScene.OnObjectDestroy;
            handlers[MsgType.UpdateVars] = ClientScene.OnUpdateVars;
            handlers[MsgType.Rpc] = ClientScene.OnRpc;
            handlers[MsgType.NotReady] = m => ClientScene.ready = false;
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            if (msgType <= MsgType.InternalHighest) { Debug.LogError("Cannot replace system message handler " + msgType); return; }
            handlers[msgType] = handler;
        }
        internal void SetHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

        public bool Send(short msgType, MessageBase msg) => SendByChannel(msgType, msg, 0);
        public bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            if (connection == null || !isConnected) { Debug.LogError("NetworkClient Send when not connected to a server"); return false; }
            return connection.SendByChannel(msgType, msg, channelId);
        }

        NetworkConnection NewConnection(int hostId, int id, string address)
        {
            var c = new NetworkConnection(hostId, id, address) { handlers = handlers };
            c.onClosed = x =>
            {
                if (x != connection) return;
                isConnected = false;
                if (x.silent) return;
                if (ClientScene.readyConnection == x || ClientScene.readyConnection == null) ClientScene.Clear();
                x.InvokeHandler(MsgType.Disconnect, new NetworkReader());
            };
            connection = c;
            return c;
        }

        internal void ConnectLocal()
        {
            isLocal = true;
            serverIp = "localServer";
            var c = NewConnection(-1, 0, "localServer");
            isConnected = true;
            NetHub.Post(() => { if (!c.closed) c.InvokeHandler(MsgType.Connect, new NetworkReader()); });
            NetworkServer.AddLocalClient(c);
        }

        // Loopback only: "localhost", 127.x.x.x, ::1, or one of this machine's own addresses (reached through 127.0.0.1).
        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            var c = NewConnection(0, 1, serverIp);
            c.isConnected = false;
            isConnected = false;
            if (!Loopback(serverIp, out var ip))
            {
                Debug.LogError("NetworkClient: refusing to connect to " + serverIp + " (only loopback addresses are used here)");
                NetHub.Post(() => Failed(c, NetworkError.DNSFailure));
                return;
            }
            new Thread(() =>
            {
                var tcp = new TcpClient(ip.AddressFamily);
                try { if (!tcp.ConnectAsync(ip, serverPort).Wait(5000)) throw new TimeoutException(); }
                catch (Exception) { tcp.Close(); NetHub.Post(() => Failed(c, NetworkError.Timeout)); return; }
                NetHub.Post(() =>
                {
                    if (c != connection || c.closed) { tcp.Close(); return; }
                    c.isConnected = isConnected = true;
                    c.address = ip.ToString();
                    c.AttachSocket(tcp);
                    c.InvokeHandler(MsgType.Connect, new NetworkReader());
                });
            }) { IsBackground = true, Name = "UNet connect" }.Start();
        }

        static bool Loopback(string address, out IPAddress ip)
        {
            ip = IPAddress.Loopback;
            if (string.IsNullOrEmpty(address) || address == "localhost") return true;
            if (!IPAddress.TryParse(address, out var a)) return false;
            if (a.IsIPv4MappedToIPv6) a = a.MapToIPv4();
            if (IPAddress.IsLoopback(a)) { if (a.AddressFamily == AddressFamily.InterNetwork) ip = a; return true; }
            try { return NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Any(u => u.Address.Equals(a)); }
            catch (Exception) { return false; }
        }

        void Failed(NetworkConnection c, NetworkError error)
        {
            if (c != connection) return;
            c.lastError = error;
            c.closed = true;
            isConnected = false;
            var w = new NetworkWriter();
            new ErrorMessage { errorCode = (int)error }.Serialize(w);
            c.InvokeHandler(MsgType.Error, new NetworkReader(w));
        }

        public void Disconnect()
        {
            isConnected = false;
            if (connection == null) return;
            if (ClientScene.readyConnection == connection) ClientScene.Clear();
            connection.silent = true;
            connection.Disconnect();
            if (isLocal) NetworkServer.RemoveLocalClient();
        }

        public void Shutdown()
        {
            Disconnect();
            allClients.Remove(this);
        }

        public static void ShutdownAll()
        {
            foreach (var c in allClients.ToArray()) c.Shutdown();
            allClients.Clear();
            ClientScene.Clear();
        }
    }

    public static class ClientScene
    {
        public static List<PlayerController> localPlayers { get; } = new List<PlayerController>();
        public static bool ready { get; internal set; }
        public static NetworkConnection readyConnection { get; private set; }
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        internal static NetworkConnection localClientConnection;

        internal static void Clear() { localPlayers.Clear(); ready = false; readyConnection = null; }

        public static NetworkClient ConnectLocalServer()
        {
            var c = new NetworkClient();
            c.ConnectLocal();
            localClientConnection = c.connection;
            return c;
        }

        public static bool AddPlayer(short playerControllerId) => AddPlayer(null, playerControllerId, null);
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId) => AddPlayer(readyConn, playerControllerId, null);
        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
        {
            if (playerControllerId < 0 || playerControllerId >= 32) { Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " is out of range"); return false; }
            readyConn ??= readyConnection;
            if (readyConn == null) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
            if (localPlayers.Exists(p => p.IsValid && p.playerControllerId == playerControllerId && p.gameObject != null && (p.unetView == null || p.unetView.connectionToServer == readyConn)))
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            ready = true;
            readyConnection = readyConn;
            var extra = new NetworkWriter();
            extraMessage?.Serialize(extra);
            return readyConn.Send(MsgType.AddPlayer, new AddPlayerMessage { playerControllerId = playerControllerId, msgData = extra.ToArray() });
        }

        public static bool RemovePlayer(short playerControllerId)
        {
            var pc = playerControllerId >= 0 && playerControllerId < localPlayers.Count && localPlayers[playerControllerId].IsValid ? localPlayers[playerControllerId] : null;
            if (pc == null || readyConnection == null) { Debug.LogError("Failed to find player ID " + playerControllerId); return false; }
            readyConnection.Send(MsgType.RemovePlayer, new RemovePlayerMessage { playerControllerId = playerControllerId });
            PlayerController.Take(localPlayers, playerControllerId);
            if (pc.gameObject != null) Object.Destroy(pc.gameObject);
            return true;
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            if (objects.TryGetValue(netId, out var ni) && ni != null) return ni.gameObject;
            return NetworkServer.FindLocalObject(netId);
        }

        public static void DestroyAllClientObjects()
        {
            foreach (var ni in objects.Values.ToArray())
            {
                if (ni == null) continue;
                ni.isClient = ni.isLocalPlayer = ni.hasAuthority = false;
                if (ni.sceneObject) ni.gameObject.SetActive(false);
                else Object.Destroy(ni.gameObject);
            }
            objects.Clear();
        }

        // The owner's side of AddPlayerForConnection: flags, localPlayers, then OnStartLocalPlayer on each NetworkBehaviour.
        internal static void StartLocalPlayer(NetworkIdentity ni, short playerControllerId, NetworkConnection conn)
        {
            ni.isClient = ni.isLocalPlayer = ni.hasAuthority = true;
            ni.playerControllerId = playerControllerId;
            ni.connectionToServer = conn;
            objects[ni.netId] = ni;
            PlayerController.Put(localPlayers, new PlayerController(ni.gameObject, playerControllerId));
            if (conn != null) readyConnection = conn;
            ready = true;
            foreach (var nb in ni.GetComponents<NetworkBehaviour>())
            {
                try { nb.OnStartLocalPlayer(); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        internal static void OnObjectSpawn(NetworkMessage m)
        {
            var s = m.ReadMessage<OwnerSpawnMessage>();
            var id = new NetworkInstanceId(s.netId);
            if (objects.TryGetValue(id, out var old) && old != null) return;
            NetworkIdentity ni;
            if (s.sceneId != 0)
            {
                ni = Engine.LiveObjects().Select(g => g.GetComponent<NetworkIdentity>()).FirstOrDefault(n => n != null && n.sceneId == s.sceneId && !n.isClient);
                if (ni == null) { Debug.LogWarning("ClientScene: no scene object " + s.sceneId + " to spawn netId " + s.netId); return; }
                ni.sceneObject = true;
            }
            else
            {
                var prefab = Prefab(s.prefab);
                if (prefab == null) { Debug.LogError("ClientScene: no prefab '" + s.prefab + "' to spawn netId " + s.netId); return; }
                var go = (GameObject)Object.Instantiate(prefab, s.position, s.rotation);
                ni = go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();
            }
            ni.netId = id;
            ni.isServer = false;
            ni.ApplyState(s.state, false);
            if (s.owner) StartLocalPlayer(ni, s.playerControllerId, m.conn);
            else { ni.isClient = true; ni.playerControllerId = s.playerControllerId; objects[id] = ni; }
        }

        internal static void OnUpdateVars(NetworkMessage m)
        {
            var s = m.ReadMessage<StateMessage>();
            if (objects.TryGetValue(new NetworkInstanceId(s.netId), out var ni) && ni != null && !ni.isServer) ni.ApplyState(s.state, true);
        }

        internal static void OnRpc(NetworkMessage m)
        {
            var c = m.ReadMessage<CommandMessage>();
            if (objects.TryGetValue(new NetworkInstanceId(c.netId), out var ni) && ni != null) ni.Run(c.cmd, c.args);
        }

        static GameObject Prefab(string key)
        {
            var nm = NetworkManager.singleton;
            if (key == "#player") return nm != null ? nm.playerPrefab : null;
            if (key.StartsWith("#spawn:")) { int i = int.Parse(key.Substring(7)); return nm != null && i < nm.spawnPrefabs.Count ? nm.spawnPrefabs[i] : null; }
            return Resources.Load(key) as GameObject;
        }

        internal static void OnObjectDestroy(NetworkMessage m)
        {
            var id = new NetworkInstanceId((uint)m.ReadMessage<IntegerMessage>().value);
            if (!objects.TryGetValue(id, out var ni)) return;
            objects.Remove(id);
            if (ni == null) return;
            int k = localPlayers.FindIndex(p => p.IsValid && p.gameObject == ni.gameObject);
            if (k >= 0) PlayerController.Take(localPlayers, (short)k);
            Object.Destroy(ni.gameObject);
        }
    }
}
