// Stand-in for Unity's UNet small types (engine host, not rebuilt): attributes, ids, message ids, errors, messages, match, transport.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        readonly uint value;
        public NetworkInstanceId(uint value) { this.value = value; }
        public uint Value => value;
        public bool IsEmpty() => value == 0;
        public static NetworkInstanceId Invalid = new NetworkInstanceId(uint.MaxValue);
        public static NetworkInstanceId Zero = new NetworkInstanceId(0);
        public bool Equals(NetworkInstanceId other) => value == other.value;
        public override bool Equals(object obj) => obj is NetworkInstanceId o && o.value == value;
        public override int GetHashCode() => (int)value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.value == b.value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.value != b.value;
        public override string ToString() => value.ToString();
    }

    public static class MsgType
    {
        public const short ObjectDestroy = 1, Rpc = 2, ObjectSpawn = 3, Command = 5, UpdateVars = 8, InternalHighest = 31;
        public const short Connect = 32, Disconnect = 33, Error = 34, Ready = 35, NotReady = 36, AddPlayer = 37, RemovePlayer = 38, Highest = 47;
    }

    public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure, UsageError }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { var m = new TMsg(); m.Deserialize(reader); return m; }
        public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase => msg.Deserialize(reader);
    }

    public class PlayerController
    {
        public short playerControllerId = -1;
        public NetworkIdentity unetView;
        public GameObject gameObject;
        public PlayerController() { }
        internal PlayerController(GameObject go, short id) { gameObject = go; playerControllerId = id; unetView = go ? go.GetComponent<NetworkIdentity>() : null; }
        public bool IsValid => playerControllerId != -1;
        public override string ToString() => "ID=" + playerControllerId + " NetworkIdentity NetID=" + (unetView != null ? unetView.netId.ToString() : "null") + " Player=" + (gameObject != null ? gameObject.name : "null");

        // Lists indexed by playerControllerId, with invalid controllers in the holes.
        internal static void Put(List<PlayerController> list, PlayerController pc)
        {
            while (list.Count <= pc.playerControllerId) list.Add(new PlayerController());
            list[pc.playerControllerId] = pc;
        }
        internal static PlayerController Take(List<PlayerController> list, short id)
        {
            if (id < 0 || id >= list.Count || !list[id].IsValid) return null;
            var pc = list[id];
            list[id] = new PlayerController();
            while (list.Count > 0 && !list[list.Count - 1].IsValid) list.RemoveAt(list.Count - 1);
            return pc;
        }
    }

    public static class NetworkTransport
    {
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            error = 0;
            if (hostId < 0) return true;
            foreach (var c in NetworkClient.allClients)
                if (c.connection != null && c.connection.hostId == hostId && c.connection.connectionId == connectionId) { c.connection.Disconnect(); return true; }
            foreach (var c in NetworkServer.connections)
                if (c.hostId == hostId && c.connectionId == connectionId) { c.Disconnect(); return true; }
            error = (byte)NetworkError.WrongConnection;
            return false;
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class StringMessage : MessageBase
    {
        public string value;
        public StringMessage() { }
        public StringMessage(string v) { value = v; }
        public override void Serialize(NetworkWriter writer) => writer.Write(value);
        public override void Deserialize(NetworkReader reader) => value = reader.ReadString();
    }

    public class IntegerMessage : MessageBase
    {
        public int value;
        public IntegerMessage() { }
        public IntegerMessage(int v) { value = v; }
        public override void Serialize(NetworkWriter writer) => writer.WritePackedUInt32((uint)value);
        public override void Deserialize(NetworkReader reader) => value = (int)reader.ReadPackedUInt32();
    }

    public class EmptyMessage : MessageBase
    {
        public override void Serialize(NetworkWriter writer) { }
        public override void Deserialize(NetworkReader reader) { }
    }

    public class ErrorMessage : MessageBase
    {
        public int errorCode;
        public override void Serialize(NetworkWriter writer) => writer.Write((ushort)errorCode);
        public override void Deserialize(NetworkReader reader) => errorCode = reader.ReadUInt16();
    }
}

namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour { }
}
