// Stand-in for Unity's UNet NetworkDiscovery (engine host, not rebuilt): UDP to and from 127.0.0.1:broadcastPort only, heard on the main loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public struct NetworkBroadcastResult
    {
        public string serverAddress;
        public byte[] broadcastData;
    }

    public class NetworkDiscovery : MonoBehaviour
    {
        public int broadcastPort = 47777;
        public int broadcastKey = 2222;
        public int broadcastVersion = 1;
        public int broadcastSubVersion = 1;
        public int broadcastInterval = 1000;
        public string broadcastData = "HELLO";

        public int hostId { get; private set; } = -1;
        public bool running { get; private set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        public Dictionary<string, NetworkBroadcastResult> broadcastsReceived { get; private set; }

        UdpClient udp;
        Timer timer;
        static readonly List<NetworkDiscovery> live = new List<NetworkDiscovery>();

        static NetworkDiscovery() { NetHub.Touch(); NetHub.Resetting += () => { foreach (var d in live.ToArray()) d.StopBroadcast(); }; }

        public virtual bool Initialize()
        {
            if (broadcastData != null && broadcastData.Length >= 1024) { Debug.LogError("NetworkDiscovery Initialize - data too large. max is 1024"); return false; }
            if (hostId == -1) hostId = 0;
            broadcastsReceived = broadcastsReceived ?? new Dictionary<string, NetworkBroadcastResult>();
            return true;
        }

        public virtual bool StartAsServer()
        {
            if (running || (hostId == -1 && !Initialize())) return false;
            try { udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)); }
            catch (Exception ex) { Debug.LogError("NetworkDiscovery StartAsServer: " + ex.Message); return false; }
            var target = new IPEndPoint(IPAddress.Loopback, broadcastPort);
            var u = udp;
            timer = new Timer(_ =>
            {
                try { var p = Packet(); u.Send(p, p.Length, target); } catch (Exception) { }
            }, null, 0, Math.Max(10, broadcastInterval));
            running = isServer = true;
            live.Add(this);
            return true;
        }

        public virtual bool StartAsClient()
        {
            if (running || (hostId == -1 && !Initialize())) return false;
            try
            {
                var u = new UdpClient();
                u.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                u.Client.Bind(new IPEndPoint(IPAddress.Loopback, broadcastPort));
                udp = u;
            }
            catch (Exception ex) { Debug.LogError("NetworkDiscovery StartAsClient: " + ex.Message); return false; }
            var rx = udp;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        var b = rx.Receive(ref from);
                        NetHub.Post(() => Heard(rx, from.Address.ToString(), b));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true, Name = "UNet discovery" }.Start();
            running = isClient = true;
            live.Add(this);
            return true;
        }

        public virtual void StopBroadcast()
        {
            timer?.Dispose();
            timer = null;
            try { udp?.Close(); } catch (Exception) { }
            udp = null;
            running = isServer = isClient = false;
            live.Remove(this);
        }

        public virtual void OnReceivedBroadcast(string fromAddress, string data) { }

        // [int key][int version][int subversion][ushort length][UTF-8 data]
        byte[] Packet()
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(broadcastKey); w.Write(broadcastVersion); w.Write(broadcastSubVersion);
            var d = Encoding.UTF8.GetBytes(broadcastData ?? "");
            w.Write((ushort)d.Length); w.Write(d);
            return ms.ToArray();
        }

        void Heard(UdpClient rx, string from, byte[] packet)
        {
            if (rx != udp || !isClient) return;
            if (this == null) { StopBroadcast(); return; }
            try
            {
                var r = new BinaryReader(new MemoryStream(packet));
                if (r.ReadInt32() != broadcastKey || r.ReadInt32() != broadcastVersion || r.ReadInt32() != broadcastSubVersion) return;
                var d = r.ReadBytes(r.ReadUInt16());
                broadcastsReceived[from] = new NetworkBroadcastResult { serverAddress = from, broadcastData = d };
                OnReceivedBroadcast(from, Encoding.UTF8.GetString(d));
            }
            catch (EndOfStreamException) { }
        }
    }
}
