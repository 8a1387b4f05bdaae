/*
 * An object in the world that reacts to a click or a VR trigger press on it.
 */
using UnityEngine;

public interface Clickable
{
    void Clicked(RaycastHit hit);
}
