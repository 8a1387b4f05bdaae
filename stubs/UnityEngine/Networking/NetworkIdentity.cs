// Stand-in for Unity's UNet NetworkIdentity and NetworkBehaviour (engine host, not rebuilt): ids and flags; no replication.
using System.Collections.Generic;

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

        void OnDestroy()
        {
            if (NetworkServer.objects.TryGetValue(netId, out var a) && ReferenceEquals(a, this)) NetworkServer.objects.Remove(netId);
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

        public virtual void OnStartLocalPlayer() { }
        public virtual bool OnCheckObserver(NetworkConnection conn) => true;
        public virtual bool OnRebuildObservers(HashSet<NetworkConnection> observers, bool initialize) => false;
    }
}
