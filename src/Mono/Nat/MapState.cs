/*
 * Port-mapping state: either already mapped or still available.
 */
namespace Mono.Nat
{
    public enum MapState
    {
        AlreadyMapped,
        Available
    }
}
