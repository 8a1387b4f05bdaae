/*
 * The game's LAN discovery, on the engine's broadcast discovery. A host broadcasts its HostData as text
 * (HostData.ToString); a client hears the broadcasts and passes each host it has not yet listed to
 * onHostDataReceived, once per frame in Update. ResetList forgets the listed hosts, so they are passed
 * again when next heard.
 */
using System.Collections.Generic;

public class NetworkDiscovery : UnityEngine.Networking.NetworkDiscovery
{
    public delegate void HostReceivedEvent(HostData data);
    public static HostReceivedEvent onHostDataReceived;

    private readonly List<string> listed = new List<string>();
    private readonly Queue<HostData> heard = new Queue<HostData>();

    public virtual void ChangeBroadcastMessage(string hostData)
    {
        broadcastData = hostData;
        if (running && isServer)
        {
            StopBroadcast();
            StartAsServer(hostData);
        }
    }

    public override bool Initialize()
    {
        if (running)
            StopBroadcast();
        return base.Initialize();
    }

    /// <summary>
    /// The host's address is the one the broadcast came from (without the IPv4-mapped prefix).
    /// </summary>
    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        HostData host = HostData.FromString(data);
        host.ip = fromAddress.Replace("::ffff:", string.Empty);
        string key = host.ip + ":" + host.port;
        if (listed.Contains(key))
            return;
        listed.Add(key);
        heard.Enqueue(host);
    }

    public virtual void ResetList()
    {
        listed.Clear();
        heard.Clear();
    }

    public override bool StartAsClient()
    {
        if (running)
            StopBroadcast();
        return base.StartAsClient();
    }

    public virtual bool StartAsServer(string hostData)
    {
        if (running)
            StopBroadcast();
        broadcastData = hostData;
        return base.StartAsServer();
    }

    public virtual void Stop()
    {
        if (running)
            StopBroadcast();
    }

    protected virtual void Update()
    {
        while (heard.Count > 0)
        {
            HostData host = heard.Dequeue();
            if (onHostDataReceived != null)
                onHostDataReceived(host);
        }
    }
}
