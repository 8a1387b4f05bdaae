/*
 * Callback signature that hands an INatDevice to its receiver.
 */
namespace Mono.Nat
{
    public delegate void NatDeviceCallback(INatDevice device);
}
