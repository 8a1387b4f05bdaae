// Stand-in for Unity's UNet NetworkConnection (engine host, not rebuilt): in-process host links and loopback TCP links, main-loop inbox.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public class NetworkConnection : IDisposable
    {
        public int hostId = -1;
        public int connectionId = -1;
        public bool isReady;
        public string address;
        public bool isConnected;
        public NetworkError lastError;
        public List<PlayerController> playerControllers { get; } = new List<PlayerController>();

        internal Dictionary<short, NetworkMessageDelegate> handlers;
        internal Action<byte[]> transmit;            // takes a finished frame
        internal Action<NetworkConnection> onClosed; // main loop, once, when the link goes down
        internal bool closed, silent;                // silent: closed by our own side of a client (no Disconnect callback)
        internal byte[] addPlayerExtra;              // last AddPlayer extra bytes (server side)
        TcpClient tcp;
        NetworkStream stream;

        public NetworkConnection() { }
        internal NetworkConnection(int hostId, int connectionId, string address) { this.hostId = hostId; this.connectionId = connectionId; this.address = address; isConnected = true; }

        public virtual bool Send(short msgType, MessageBase msg) => SendByChannel(msgType, msg, 0);
        public virtual bool SendUnreliable(short msgType, MessageBase msg) => SendByChannel(msgType, msg, 1);
        public virtual bool SendByChannel(short msgType, MessageBase msg, int channelId)
        {
            var w = new NetworkWriter();
            w.StartMessage(msgType);
            msg.Serialize(w);
            w.FinishMessage();
            if (w.Length - 4 > ushort.MaxValue) { Debug.LogError("NetworkConnection: message " + msgType + " too long"); return false; }
            return SendFrame(w.ToArray());
        }

        internal bool SendFrame(byte[] frame)
        {
            if (closed || transmit == null) return false;
            transmit(frame);
            return true;
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers ??= new Dictionary<short, NetworkMessageDelegate>(); handlers[msgType] = handler; }

        internal bool InvokeHandler(short msgType, NetworkReader reader)
        {
            if (handlers == null || !handlers.TryGetValue(msgType, out var h) || h == null)
            {
                // Only a message read from the network is reported; the host's in-process link drops it without a word.
                if (tcp != null && (msgType > MsgType.Highest || msgType <= MsgType.InternalHighest)) Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
                return false;
            }
            try { h(new NetworkMessage { msgType = msgType, conn = this, reader = reader }); }
            catch (Exception ex) { Debug.LogException(ex); }
            return true;
        }

        internal void DeliverFrame(byte[] frame)
        {
            if (closed) return;
            var r = new NetworkReader(frame);
            r.ReadUInt16();
            InvokeHandler(r.ReadInt16(), r);
        }

        public virtual void Disconnect()
        {
            if (closed) return;
            closed = true;
            isReady = false;
            if (tcp != null) { try { tcp.Close(); } catch (Exception) { } }
            else NetHub.Post(Closed);
        }

        public void Dispose() { }

        internal void Closed()
        {
            if (!isConnected) return;
            isConnected = false;
            closed = true;
            onClosed?.Invoke(this);
        }

        public override string ToString() => "hostId: " + hostId + " connectionId: " + connectionId + " isReady: " + isReady + " channel count: 2";

        // TCP link: [ushort len][short msgType][payload] frames; reading on a background thread, every frame handled on the main loop.
        internal void AttachSocket(TcpClient client)
        {
            tcp = client;
            tcp.NoDelay = true;
            stream = client.GetStream();
            transmit = frame =>
            {
                try { lock (stream) stream.Write(frame, 0, frame.Length); }
                catch (Exception) { Disconnect(); }
            };
            var t = new Thread(ReadLoop) { IsBackground = true, Name = "UNet read " + connectionId };
            t.Start();
        }

        void ReadLoop()
        {
            try
            {
                var head = new byte[4];
                while (ReadFull(head, 0, 4))
                {
                    int len = head[0] | head[1] << 8;
                    var frame = new byte[4 + len];
                    Buffer.BlockCopy(head, 0, frame, 0, 4);
                    if (!ReadFull(frame, 4, len)) break;
                    NetHub.Post(() => DeliverFrame(frame));
                }
            }
            catch (Exception) { }
            try { tcp.Close(); } catch (Exception) { }
            NetHub.Post(Closed);
        }

        bool ReadFull(byte[] b, int off, int n)
        {
            while (n > 0)
            {
                int k = stream.Read(b, off, n);
                if (k <= 0) return false;
                off += k; n -= k;
            }
            return true;
        }
    }

    // The main-loop inbox: socket threads and the server's sends to the local client post here; drained at each frame's network update.
    internal static class NetHub
    {
        static readonly ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();
        internal static event Action Resetting;
        static NetHub()
        {
            Engine.NetworkUpdate += Pump;
            Engine.Resetting += () =>
            {
                try { Resetting?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
                while (inbox.TryDequeue(out _)) { }
            };
        }
        internal static void Touch() { }
        internal static void Post(Action a) => inbox.Enqueue(a);

        // The server's SyncVar changes since the last pump go out first. Only what was queued before this pump runs now; what
        // the handlers queue waits for the next frame.
        internal static void Pump()
        {
            if (NetworkServer.active) NetworkServer.SendChangedState();
            for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out var a); n--)
            {
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
