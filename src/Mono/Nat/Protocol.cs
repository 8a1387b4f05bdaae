/*
 * Transport protocol for a mapping, either Tcp (0) or Udp (1).
 */
namespace Mono.Nat
{
    public enum Protocol
    {
        Tcp,
        Udp
    }
}
