/*
 * Zooms the top-down camera: the mouse wheel raises or lowers FollowCamera.height, at the zoom speed set
 * in the settings, between minHeight and maxHeight.
 */
using UnityEngine;

public class Zoom : MonoBehaviour
{
    public float minHeight = 4f;
    public float maxHeight = 30f;
    public float startHeight = 12f;

    private FollowCamera followCamera;

    void Awake()
    {
        followCamera = GetComponent<FollowCamera>();
        followCamera.height = startHeight;
    }

    /// <summary>
    /// Called every frame while the camera is in the top-down view.
    /// </summary>
    public void RTS_Update()
    {
        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll == 0f)
            return;
        followCamera.height = Mathf.Clamp(followCamera.height - scroll * Configure.Instance.ZoomSpeed * 5f, minHeight, maxHeight);
    }
}
