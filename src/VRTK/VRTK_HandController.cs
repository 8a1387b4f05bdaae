/*
 * Object interaction data holds the controller index and the target GameObject, and is passed to
 * ObjectInteractEventHandler.
 */
using UnityEngine;

namespace VRTK
{
    public struct ObjectInteractEventArgs
    {
        public uint controllerIndex;
        public GameObject target;
    }

    public delegate void ObjectInteractEventHandler(object sender, ObjectInteractEventArgs e);
}
