/*
 * Finds this host's public IP address, for the HostData other players connect to: it looks for a NAT
 * router on the local network (UPnP or NAT-PMP) and asks it for its external address. Until a router
 * answers, and always without one, IP stays empty; when it is found, onIPFound is raised.
 */
using System.Threading.Tasks;
using Mono.Nat;

public class Punchthrough
{
    public delegate void IPFoundEvent(string ip);
    public event IPFoundEvent onIPFound;

    public string IP { get; private set; }

    public Punchthrough()
    {
        IP = string.Empty;
        NatUtility.DeviceFound += OnDeviceFound;
        NatUtility.StartDiscovery();
    }

    private void OnDeviceFound(object sender, DeviceEventArgs args)
    {
        NatUtility.DeviceFound -= OnDeviceFound;
        NatUtility.StopDiscovery();
        args.Device.GetExternalIPAsync().ContinueWith(task => {
            if (task.Status != TaskStatus.RanToCompletion || task.Result == null)
                return;
            IP = task.Result.ToString();
            if (onIPFound != null)
                onIPFound(IP);
        });
    }
}
