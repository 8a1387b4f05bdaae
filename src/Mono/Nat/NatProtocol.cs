/*
 * NAT protocols UPnP (0) and PMP (1), numbered in the opposite order from MapperType, so values
 * don't convert by a cast.
 */
namespace Mono.Nat
{
    public enum NatProtocol
    {
        Upnp,
        Pmp
    }
}
