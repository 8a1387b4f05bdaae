// Stand-in for Unity's UNet NetworkServer (engine host, not rebuilt): handlers, connections by id, spawning on the ready
// clients, SyncVar changes sent each frame, loopback TCP listener.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine.Networking.NetworkSystem;

namespace UnityEngine.Networking
{
    internal class AddPlayerMessage : MessageBase { public short playerControllerId; public byte[] msgData; }
    internal class RemovePlayerMessage : MessageBase { public short playerControllerId; }
    internal class OwnerSpawnMessage : MessageBase { public uint netId; public short playerControllerId; public string prefab; public Vector3 position; public Quaternion rotation; public bool owner; public byte[] state; public uint sceneId; }
    internal class StateMessage : MessageBase { public uint netId; public byte[] state; }
    internal class CommandMessage : MessageBase { public uint netId; public string cmd; public byte[] args; } // a command, or a client RPC

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> conns = new List<NetworkConnection>();
        internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        static TcpListener listener;
        static uint nextNetId = 1;
        static int nextConnectionId = 1;
        internal static NetworkConnection localConnection;

        public static List<NetworkConnection> connections => conns;
        public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        public static bool active { get; private set; }
        public static bool localClientActive { get; private set; }
        public static bool dontListen;
        public static int listenPort { get; private set; }

        static NetworkServer() { NetHub.Touch(); NetHub.Resetting += () => { Shutdown(); nextNetId = 1; dontListen = false; }; }

        public static bool Listen(int serverPort) => Open(serverPort, true);

        // Binds 127.0.0.1 only. A host that cannot bind (port taken) still runs with its local client when !strict.
        internal static bool Open(int port, bool strict)
        {
            NetHub.Touch();
            if (listener != null) { listener.Stop(); listener = null; }
            if (!dontListen)
            {
                try
                {
                    var l = new TcpListener(IPAddress.Loopback, port);
                    l.Start();
                    listener = l;
                    listenPort = ((IPEndPoint)l.LocalEndpoint).Port;
                    new Thread(() => AcceptLoop(l)) { IsBackground = true, Name = "UNet accept" }.Start();
                }
                catch (Exception ex)
                {
                    string m = "NetworkServer: cannot listen on 127.0.0.1:" + port + " (" + ex.Message + ")";
                    if (strict) { Debug.LogError(m); return false; }
                    Debug.LogWarning(m + "; local client only");
                }
            }
            active = true;
            handlers[MsgType.Command] = OnCommand;
            return true;
        }

        static void AcceptLoop(TcpListener l)
        {
            try { while (true) { var c = l.AcceptTcpClient(); NetHub.Post(() => Accept(l, c)); } }
            catch (Exception) { }
        }

        static void Accept(TcpListener l, TcpClient c)
        {
            if (l != listener) { c.Close(); return; }
            var conn = new NetworkConnection(0, nextConnectionId++, ((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString()) { handlers = handlers, onClosed = RemoteClosed };
            conns.Add(conn);
            conn.AttachSocket(c);
            conn.InvokeHandler(MsgType.Connect, new NetworkReader());
        }

        // A closed connection leaves the list: nothing is sent to it again.
        static void RemoteClosed(NetworkConnection conn)
        {
            if (!conns.Remove(conn)) return;
            conn.InvokeHandler(MsgType.Disconnect, new NetworkReader());
        }

        // The host's local client: connection 0 on both sides, hostId -1. Client sends run the server's handler at once;
        // server sends reach the client on the next pump.
        internal static void AddLocalClient(NetworkConnection clientSide)
        {
            var server = new NetworkConnection(-1, 0, "localClient") { handlers = handlers };
            server.transmit = frame => NetHub.Post(() => clientSide.DeliverFrame(frame));
            clientSide.transmit = frame => server.DeliverFrame(frame);
            server.onClosed = c => RemoveLocalClient();
            conns.Insert(0, server);
            localConnection = server;
            localClientActive = true;
            foreach (var kv in objects) if (kv.Value != null) { kv.Value.isClient = true; ClientScene.objects[kv.Key] = kv.Value; }
            server.InvokeHandler(MsgType.Connect, new NetworkReader());
        }

        internal static void RemoveLocalClient()
        {
            if (localConnection == null) return;
            localConnection.closed = true;
            conns.Remove(localConnection);
            localConnection = null;
            localClientActive = false;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler)
        {
            if (msgType <= MsgType.InternalHighest) { Debug.LogError("RegisterHandler: Cannot replace system message handler " + msgType); return; }
            handlers[msgType] = handler;
        }
        internal static void SetHandler(short msgType, NetworkMessageDelegate handler) => handlers[msgType] = handler;

        public static bool SendToAll(short msgType, MessageBase msg)
        {
            bool ok = true;
            foreach (var c in conns.ToArray()) if (!c.closed) ok &= c.Send(msgType, msg);
            return ok;
        }

        public static void SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            var c = conns.Find(x => x.connectionId == connectionId);
            if (c != null) { c.Send(msgType, msg); return; }
            Debug.LogError("Failed to send message to connection ID '" + connectionId + ", not found in connection list");
        }

        static void Register(NetworkIdentity ni)
        {
            if (ni.netId.IsEmpty() || (objects.TryGetValue(ni.netId, out var other) && !ReferenceEquals(other, ni)))
                ni.netId = new NetworkInstanceId(nextNetId++);
            objects[ni.netId] = ni;
            ni.isServer = true;
            if (localClientActive) { ni.isClient = true; ClientScene.objects[ni.netId] = ni; }
        }

        static NetworkIdentity IdentityOf(GameObject go) => go.GetComponent<NetworkIdentity>() ?? go.AddComponent<NetworkIdentity>();

        public static void Spawn(GameObject obj)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            if (obj == null) { Debug.LogError("SpawnObject: object is null"); return; }
            var ni = IdentityOf(obj);
            Register(ni);
            ni.prefabKey ??= PrefabKey(obj, null);
            foreach (var c in conns.ToArray()) if (Observes(c)) SpawnFor(ni, c);
        }

        // The remote clients that get the spawned objects: those ready (a player added since the last level change).
        static bool Observes(NetworkConnection c) => c != localConnection && !c.closed && c.isReady;

        // Scene objects carrying a NetworkIdentity start inactive in a built player; spawning them turns them on.
        public static bool SpawnObjects()
        {
            if (!active) return false;
            foreach (var go in Engine.LiveObjects().ToList())
            {
                var ni = go.GetComponent<NetworkIdentity>();
                if (ni == null || !ni.netId.IsEmpty()) continue;
                ni.sceneObject = true;
                if (!go.activeSelf) go.SetActive(true);
                Register(ni);
            }
            return true;
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            if (conn == null || player == null) { Debug.LogError("AddPlayer: connection or player is null"); return false; }
            if (conn.playerControllers.Exists(p => p.IsValid && p.playerControllerId == playerControllerId && p.gameObject != null))
            {
                Debug.LogError("AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            var ni = IdentityOf(player);
            Register(ni);
            ni.connectionToClient = conn;
            ni.playerControllerId = playerControllerId;
            ni.prefabKey = PrefabKey(player, conn);
            PlayerController.Put(conn.playerControllers, new PlayerController(player, playerControllerId));
            conn.isReady = true;
            if (conn == localConnection) ClientScene.StartLocalPlayer(ni, playerControllerId, ClientScene.localClientConnection);
            // A ready connection gets the objects it has no copy of yet (a scene object by its scene id); the player goes to
            // every ready connection, and the owner's copy is its local player.
            if (Observes(conn)) foreach (var o in objects.Values.ToArray()) if (o != null && o != ni && (o.prefabKey != null || o.sceneId != 0) && !o.spawnedTo.Contains(conn)) SpawnFor(o, conn);
            foreach (var c in conns.ToArray()) if (Observes(c)) SpawnFor(ni, c);
            return true;
        }

        static void SpawnFor(NetworkIdentity ni, NetworkConnection c)
        {
            ni.spawnedTo.Add(c);
            var state = ni.State();
            ni.sentState ??= state;
            c.Send(MsgType.ObjectSpawn, new OwnerSpawnMessage { netId = ni.netId.Value, playerControllerId = ni.playerControllerId, prefab = ni.prefabKey, position = ni.transform.position, rotation = ni.transform.rotation, owner = ni.connectionToClient == c, state = state, sceneId = ni.prefabKey == null ? ni.sceneId : 0 });
        }

        // A remote owner's command runs on the server's copy.
        static void OnCommand(NetworkMessage m)
        {
            var c = m.ReadMessage<CommandMessage>();
            if (objects.TryGetValue(new NetworkInstanceId(c.netId), out var ni) && ni != null && ni.connectionToClient == m.conn) ni.Run(c.cmd, c.args);
        }

        // Once a frame, before the inbox: the SyncVar values that changed on the server go to every remote copy.
        internal static void SendChangedState()
        {
            foreach (var ni in objects.Values.ToArray())
            {
                if (ni == null || ni.spawnedTo.Count == 0) continue;
                var state = ni.State();
                if (ni.sentState != null && state.AsSpan().SequenceEqual(ni.sentState)) continue;
                ni.sentState = state;
                var msg = new StateMessage { netId = ni.netId.Value, state = state };
                foreach (var to in ni.spawnedTo.ToArray()) if (!to.closed) to.Send(MsgType.UpdateVars, msg);
            }
        }

        // How the client finds the prefab: "#player", "#spawn:i", else a Resources path (the AddPlayer message's leading string, or the name).
        static string PrefabKey(GameObject go, NetworkConnection conn)
        {
            string n = go.name.EndsWith("(Clone)") ? go.name.Substring(0, go.name.Length - 7).Trim() : go.name;
            var nm = NetworkManager.singleton;
            if (nm != null)
            {
                if (nm.playerPrefab != null && nm.playerPrefab.name == n) return "#player";
                for (int i = 0; i < nm.spawnPrefabs.Count; i++) if (nm.spawnPrefabs[i] != null && nm.spawnPrefabs[i].name == n) return "#spawn:" + i;
            }
            if (conn?.addPlayerExtra != null && conn.addPlayerExtra.Length > 2)
            {
                try { var path = new NetworkReader(conn.addPlayerExtra).ReadString(); if (Resources.Load(path) is GameObject) return path; }
                catch (Exception) { }
            }
            return n;
        }

        public static void SetClientNotReady(NetworkConnection conn)
        {
            if (conn == null || !conn.isReady) return;
            conn.isReady = false;
            foreach (var o in objects.Values) o?.spawnedTo.Remove(conn);   // ready again, it gets every object again
            conn.Send(MsgType.NotReady, new EmptyMessage());
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers.ToArray()) if (pc.IsValid && pc.gameObject != null) Destroy(pc.gameObject);
            conn.playerControllers.Clear();
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            var ni = obj.GetComponent<NetworkIdentity>();
            if (ni != null) Unspawn(ni);
            Object.Destroy(obj);
        }

        internal static void Unspawn(NetworkIdentity ni)
        {
            if (!objects.TryGetValue(ni.netId, out var o) || !ReferenceEquals(o, ni)) return;
            objects.Remove(ni.netId);
            foreach (var c in ni.spawnedTo) if (!c.closed) c.Send(MsgType.ObjectDestroy, new IntegerMessage((int)ni.netId.Value));
            ni.spawnedTo.Clear();
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => objects.TryGetValue(netId, out var ni) && ni != null ? ni.gameObject : null;

        public static void ClearLocalObjects() => objects.Clear();

        public static void Reset() => Shutdown();

        public static void Shutdown()
        {
            if (listener != null) { try { listener.Stop(); } catch (Exception) { } listener = null; }
            foreach (var c in conns.ToArray())
            {
                c.onClosed = null;
                if (c == localConnection) c.closed = true; else c.Disconnect();
            }
            conns.Clear();
            handlers.Clear();
            foreach (var ni in objects.Values) if (ni != null) ni.isServer = false;
            objects.Clear();
            localConnection = null;
            nextConnectionId = 1;
            active = localClientActive = false;
        }
    }
}
