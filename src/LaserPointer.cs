using UnityEngine;
using NorvaDex;
using Valve.VR;

/// <summary>
/// Resizing laserpointer to fit nicely with size of character
/// </summary>
public class LaserPointer : MonoBehaviour
{
    private LineRenderer line;
    [SerializeField]
    private Transform laser;
    [SerializeField]
    private float startWidth;

    void Start()
    {
        line = transform.GetComponentFromChildrenRecursive<LineRenderer>();
        FollowCamera.onTeleport += Resize;
        Resize();
    }

    void OnDestroy()
    {
        FollowCamera.onTeleport -= Resize;
    }

    void Update() // Couldn't do properly with parenting to keep the objects rotations in sync
    {
        line.SetPosition(1, Vector3.forward * laser.localScale.z);
    }

    void Resize()
    {
        float width = startWidth * SteamVR_Render.Top().offset.lossyScale.y;
        line.SetWidth(width, width);
    }
}
