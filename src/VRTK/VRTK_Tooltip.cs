/*
 * Controller interaction event data (controller index, button pressure, touchpad axis and touchpad
 * angle) is delivered to ControllerInteractionEventHandler subscribers.
 */
using UnityEngine;
using VRTK;

namespace VRTK
{
    public struct ControllerInteractionEventArgs
    {
        public uint controllerIndex;
        public float buttonPressure;
        public Vector2 touchpadAxis;
        public float touchpadAngle;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);
}
