/*
 * Pointer event data, made up of controller index, flags, hit distance and target transform, is
 * passed to PointerEventHandler subscribers.
 */
using UnityEngine;
using VRTK;

public struct PointerEventArgs
{
    public uint controllerIndex;
    public uint flags;
    public float distance;
    public Transform target;
}

public delegate void PointerEventHandler(object sender, PointerEventArgs e);
