using UnityEngine;
// Can store controller objects here
public class VRControllerHolder : MonoBehaviour {

    public GameObject controllerRight, controllerLeft;
}
