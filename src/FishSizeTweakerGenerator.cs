/*
 * Declares an empty MonoBehaviour, marked to run in edit mode, with no members.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class FishSizeTweakerGenerator : MonoBehaviour {

}
