/*
 * Mapper contract: Map works toward a gateway address, Handle takes a raw response received on a
 * local address, and DeviceFound reports devices.
 */
using System.Net;

namespace Mono.Nat
{
    internal interface IMapper
    {
        event System.EventHandler<DeviceEventArgs> DeviceFound;

        void Map(IPAddress gatewayAddress);
        void Handle(IPAddress localAddres, byte[] response);
    }
}
