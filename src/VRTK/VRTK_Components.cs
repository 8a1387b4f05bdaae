// Stand-in for VRTK's controller-events and simple-pointer components (an outside asset, not rebuilt). They sit
// here, not in stubs/Plugins, because their events use the delegate types declared in src/VRTK. VR is off in this
// build, so the events never fire.
using UnityEngine;

namespace VRTK
{
    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public event ControllerInteractionEventHandler TouchpadAxisChanged, ButtonAPressed;
    }

    public class VRTK_SimplePointer : MonoBehaviour
    {
        public GameObject pointerObject;
        public event DestinationMarkerEventHandler DestinationMarkerEnter, DestinationMarkerExit;
    }
}
