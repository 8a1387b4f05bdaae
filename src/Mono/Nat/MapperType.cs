/*
 * Selects a port-mapping mapper, either NAT-PMP (0) or UPnP (1).
 */
namespace Mono.Nat
{
    public enum MapperType
    {
        Pmp,
        Upnp
    }
}
