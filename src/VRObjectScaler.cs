using UnityEngine;

/*
 * This script is for setting the right position for objects
 * when VR mode is enabled.
 */
[ExecuteInEditMode]
public class VRObjectScaler : MonoBehaviour
{
    [SerializeField]
    private Vector3 offset;

    [SerializeField]
    private float scale = 1f;

    private void Awake()
    {
        if (!Configure.Instance.VR)
        {
            return;
        }

        transform.position += offset;

        if (scale > 0f)
        {
            transform.localScale *= scale;
        }
    }
}
