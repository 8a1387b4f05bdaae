/*
 * Interactable-object event data holds the interacting GameObject and is passed to
 * InteractableObjectEventHandler subscribers.
 */
using UnityEngine;

namespace VRTK
{
    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    public struct InteractableObjectEventArgs
    {
        public GameObject interactingObject;
    }
}
