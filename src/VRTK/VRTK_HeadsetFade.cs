/*
 * Headset collision data holds the collider involved and a current transform, and is passed to
 * HeadsetCollisionEventHandler.
 */
using UnityEngine;

namespace VRTK
{
    public struct HeadsetCollisionEventArgs
    {
        public Collider collider;
        public Transform currentTransform;
    }

    public delegate void HeadsetCollisionEventHandler(object sender, HeadsetCollisionEventArgs e);
}
