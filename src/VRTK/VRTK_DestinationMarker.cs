/*
 * Destination marker data holds the hit distance, target, destination position, a teleport flag
 * and the controller index. Both DestinationMarkerEventHandler and TeleportEventHandler take this
 * same argument type.
 */
using UnityEngine;

namespace VRTK
{
    public struct DestinationMarkerEventArgs
    {
        public float distance;
        public Transform target;
        public Vector3 destinationPosition;
        public bool enableTeleport;
        public uint controllerIndex;
    }

    public delegate void DestinationMarkerEventHandler(object sender, DestinationMarkerEventArgs e);

    public delegate void TeleportEventHandler(object sender, DestinationMarkerEventArgs e);
}
