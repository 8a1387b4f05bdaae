/*
 * Carries the distance of a gaze hit to handlers of GazeEventHandler.
 */
using UnityEngine;
using VRTK;

public struct GazeEventArgs
{
    public float distance;
}

public delegate void GazeEventHandler(object sender, GazeEventArgs e);
