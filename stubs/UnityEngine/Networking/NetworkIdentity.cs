// Stand-in for Unity's UNet NetworkIdentity and NetworkBehaviour (engine host, not rebuilt): ids and flags; [SyncVar] fields
// copied to remote clients at spawn and whenever the server's values change; commands and client RPCs sent by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool localPlayerAuthority;
        public NetworkInstanceId netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isClient { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        public NetworkConnection connectionToClient { get; internal set; }
        public NetworkConnection connectionToServer { get; internal set; }
        public short playerControllerId { get; internal set; } = -1;
        internal HashSet<NetworkConnection> observers = new HashSet<NetworkConnection>();
        internal bool sceneObject;
        internal uint sceneId;                                                      // placed in a scene: its number there, the same in every process
        internal string prefabKey;                                                  // how a remote client finds the prefab
        internal HashSet<NetworkConnection> spawnedTo = new HashSet<NetworkConnection>(); // remote connections holding a copy
        internal byte[] sentState;                                                  // the SyncVar values the copies have

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> syncVars = new Dictionary<Type, FieldInfo[]>();

        IEnumerable<(NetworkBehaviour nb, FieldInfo f)> SyncVars()
        {
            foreach (var nb in GetComponents<NetworkBehaviour>())
            {
                if (!syncVars.TryGetValue(nb.GetType(), out var fields))
                {
                    var chain = new List<Type>();
                    for (var t = nb.GetType(); t != typeof(NetworkBehaviour); t = t.BaseType) chain.Insert(0, t);
                    syncVars[nb.GetType()] = fields = chain.SelectMany(t => t.GetFields(All).Where(f => f.IsDefined(typeof(SyncVarAttribute))).OrderBy(f => f.MetadataToken)).ToArray();
                }
                foreach (var f in fields) yield return (nb, f);
            }
        }

        internal byte[] State()
        {
            var w = new NetworkWriter();
            foreach (var (nb, f) in SyncVars()) MessageBase.Put(w, f.FieldType, f.GetValue(nb));
            return w.ToArray();
        }

        // On a client: the server's values; an update calls the field's hook first when the value changed.
        internal void ApplyState(byte[] state, bool hooks)
        {
            var r = new NetworkReader(state);
            foreach (var (nb, f) in SyncVars())
            {
                var v = MessageBase.Get(r, f.FieldType);
                string hook = f.GetCustomAttribute<SyncVarAttribute>().hook;
                if (hooks && !string.IsNullOrEmpty(hook) && !Equals(v, f.GetValue(nb)))
                {
                    try { f.DeclaringType.GetMethod(hook, All)?.Invoke(nb, new[] { v }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                }
                f.SetValue(nb, v);
            }
        }

        internal static MethodInfo Method(Type t, string name)
        {
            for (; t != null && t != typeof(NetworkBehaviour); t = t.BaseType) { var m = t.GetMethod(name, All); if (m != null) return m; }
            return null;
        }

        // A command a remote owner sent (on the server) or a client RPC the server sent (on a client) for this object.
        internal void Run(string name, byte[] args)
        {
            foreach (var nb in GetComponents<NetworkBehaviour>())
            {
                var m = Method(nb.GetType(), name);
                if (m == null) continue;
                var r = new NetworkReader(args);
                try { m.Invoke(nb, m.GetParameters().Select(p => MessageBase.Get(r, p.ParameterType)).ToArray()); }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                return;
            }
            Debug.LogError("Found no " + name + " on " + gameObject.name);
        }

        // Asks the behaviours for their observers; nothing is sent, there is no per-observer replication here.
        public void RebuildObservers(bool initialize)
        {
            if (!NetworkServer.active) return;
            var set = new HashSet<NetworkConnection>();
            bool custom = false;
            foreach (var nb in GetComponents<NetworkBehaviour>()) custom |= nb.OnRebuildObservers(set, initialize);
            if (!custom) foreach (var c in NetworkServer.connections) if (c != null && c.isReady) set.Add(c);
            observers = set;
        }

        // Destroyed on the server: gone on the clients too.
        void OnDestroy()
        {
            NetworkServer.Unspawn(this);
            if (ClientScene.objects.TryGetValue(netId, out var b) && ReferenceEquals(b, this)) ClientScene.objects.Remove(netId);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Id => GetComponent<NetworkIdentity>();
        public NetworkIdentity netIdentity => Id;
        public bool isServer { get { var i = Id; return i != null && i.isServer; } }
        public bool isClient { get { var i = Id; return i != null && i.isClient; } }
        public bool isLocalPlayer { get { var i = Id; return i != null && i.isLocalPlayer; } }
        public bool hasAuthority { get { var i = Id; return i != null && i.hasAuthority; } }
        public bool localPlayerAuthority { get { var i = Id; return i != null && i.localPlayerAuthority; } }
        public NetworkInstanceId netId { get { var i = Id; return i != null ? i.netId : NetworkInstanceId.Zero; } }
        public NetworkConnection connectionToClient => Id?.connectionToClient;
        public NetworkConnection connectionToServer => Id?.connectionToServer;
        public short playerControllerId { get { var i = Id; return i != null ? i.playerControllerId : (short)-1; } }

        // For the weaver's CallCmd_ members: on a remote client's own object the command goes to the server's copy (true);
        // false means the caller runs it here (host or server, or no network). A client's copy of another's object sends
        // nothing (true), as in UNet.
        protected bool SendCommand(string cmdName, params object[] args)
        {
            var i = Id;
            if (NetworkServer.active || i == null || !i.isClient) return false;
            if (!i.hasAuthority || i.connectionToServer == null) { Debug.LogWarning("Trying to send command for object without authority: " + cmdName); return true; }
            i.connectionToServer.Send(MsgType.Command, new CommandMessage { netId = i.netId.Value, cmd = cmdName, args = Pack(cmdName, args) });
            return true;
        }

        // For the weaver's CallRpc_ members: on the server the call goes to every remote client's copy, and to the host's own,
        // which runs it at the next network update (false); elsewhere the caller runs it here (true). On a client it does
        // not run (false), as in UNet.
        protected bool SendRpc(string rpcName, params object[] args)
        {
            var i = Id;
            if (i == null || !i.isClient && !NetworkServer.active) return true;
            if (!NetworkServer.active) { Debug.LogError("RPC Function " + rpcName + " called on client."); return false; }
            var msg = new CommandMessage { netId = i.netId.Value, cmd = rpcName, args = Pack(rpcName, args) };
            foreach (var c in i.spawnedTo.ToArray()) if (!c.closed) c.Send(MsgType.Rpc, msg);
            return !(i.isClient && NetworkServer.localConnection != null && NetworkServer.localConnection.Send(MsgType.Rpc, msg));
        }

        byte[] Pack(string method, object[] args)
        {
            var w = new NetworkWriter();
            var ps = NetworkIdentity.Method(GetType(), method).GetParameters();
            for (int k = 0; k < ps.Length; k++) MessageBase.Put(w, ps[k].ParameterType, args[k]);
            return w.ToArray();
        }

        public virtual void OnStartLocalPlayer() { }
        public virtual bool OnCheckObserver(NetworkConnection conn) => true;
        public virtual bool OnRebuildObservers(HashSet<NetworkConnection> observers, bool initialize) => false;
    }
}
