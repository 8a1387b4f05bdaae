using UnityEngine;
// Need to hold the object in the pointer component in vrtk_simplepointer
public class PointerHolder : MonoBehaviour
{
    public GameObject pointerRoot, pointer, pointerTip;
}
