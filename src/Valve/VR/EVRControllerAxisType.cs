/*
 * Axis kinds a controller can report, from None (0) to Trigger (3).
 */
using System;
using p = System.IntPtr;

namespace Valve.VR
{
    public enum EVRControllerAxisType
    {
        k_eControllerAxis_None = 0,
        k_eControllerAxis_TrackPad = 1,
        k_eControllerAxis_Joystick = 2,
        k_eControllerAxis_Trigger = 3,
    };
}
