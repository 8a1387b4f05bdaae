// Stand-in for the SteamVR Unity plug-in (SteamVR_* components, ClickedEventArgs) and the OpenVR types src/Valve lacks: no headset, so nothing is tracked and no event fires.
using System;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

#pragma warning disable 67

namespace Valve.VR
{
    public enum EVRButtonId { k_EButton_Axis0 = 32 }
    public enum EVRTrackedCameraFrameType { Distorted = 0, Undistorted = 1, MaximumUndistorted = 2, MAX_CAMERA_FRAME_TYPES = 3 }
    public struct TrackedDevicePose_t { }
    public struct VRControllerAxis_t { public float x; public float y; }
    public struct VRControllerState_t { public VRControllerAxis_t rAxis0; }
    public struct RenderModel_ControllerMode_State_t { public bool bScrollWheelVisible; }
}

public struct ClickedEventArgs
{
    public uint controllerIndex;
    public float padX, padY;
}

public delegate void ClickedEventHandler(object sender, ClickedEventArgs e);

public class SteamVR
{
    public static SteamVR instance { get { return null; } }
    public string hmd_TrackingSystemName { get { return string.Empty; } }
}

public class SteamVR_TrackedController : MonoBehaviour
{
    public uint controllerIndex;
    public VRControllerState_t controllerState;
    public bool triggerPressed;
    public event ClickedEventHandler MenuButtonClicked, TriggerClicked, TriggerUnclicked, PadClicked, PadUnclicked, Gripped, Ungripped;
}

public class SteamVR_Controller
{
    public enum DeviceRelation { First, Leftmost, Rightmost, FarthestLeft, FarthestRight }

    public class Device
    {
        public uint index { get; private set; }
        public Device(uint i) { index = i; }
        public void TriggerHapticPulse(ushort durationMicroSec = 500, EVRButtonId buttonId = EVRButtonId.k_EButton_Axis0) { }
    }

    public static Device Input(int deviceIndex) { return new Device((uint)deviceIndex); }
    public static int GetDeviceIndex(DeviceRelation relation) { return -1; }
}

public class SteamVR_Camera : MonoBehaviour
{
    internal static readonly List<SteamVR_Camera> cameras = new List<SteamVR_Camera>();
    public Transform head { get { return transform; } }
    public Transform offset { get { return transform; } }
    public Transform origin { get { return transform.parent != null ? transform.parent : transform; } }
    void OnEnable() { cameras.Remove(this); cameras.Add(this); }
    void OnDisable() { cameras.Remove(this); }
}

public class SteamVR_Render : MonoBehaviour
{
    static SteamVR_Render _instance;
    public static SteamVR_Render instance
    {
        get
        {
            if (_instance == null) _instance = new GameObject("[SteamVR]").AddComponent<SteamVR_Render>();
            return _instance;
        }
    }
    public Enum trackingSpace;
    public SteamVR_Camera externalCamera;
    public void SetExternalCamera(SteamVR_Camera camera) { externalCamera = camera; }

    public static SteamVR_Camera Top()
    {
        for (int i = SteamVR_Camera.cameras.Count - 1; i >= 0; i--)
            if (SteamVR_Camera.cameras[i] != null) return SteamVR_Camera.cameras[i];
        return null;
    }
}

public class SteamVR_ControllerManager : MonoBehaviour
{
    public GameObject left, right;
}

public class SteamVR_RenderModel : MonoBehaviour
{
    public RenderModel_ControllerMode_State_t controllerModeState;
    public void UpdateModel() { }
}

public class SteamVR_LaserPointer : MonoBehaviour { }
