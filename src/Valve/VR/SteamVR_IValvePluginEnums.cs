/*
 * OpenVR enumerations cover graphics convention, chaperone style, colour space, activity level,
 * text input, overlay direction, controller role, device class, tracking result and origin, app
 * transitions, component properties, event output, eyes and firmware results. Every member has an
 * explicit value, so reordering members keeps their numbers unchanged.
 */
namespace Valve.VR
{
    public enum EGraphicsAPIConvention
    {
        API_DirectX = 0,
        API_OpenGL = 1,
    };

    public enum ECollisionBoundsStyle
    {
        COLLISION_BOUNDS_STYLE_BEGINNER = 0,
        COLLISION_BOUNDS_STYLE_INTERMEDIATE = 1,
        COLLISION_BOUNDS_STYLE_SQUARES = 2,
        COLLISION_BOUNDS_STYLE_ADVANCED = 3,
        COLLISION_BOUNDS_STYLE_NONE = 4,
        /// <summary>
        /// COUNT (5) equals the number of styles above it and is not a style itself.
        /// </summary>
        COLLISION_BOUNDS_STYLE_COUNT = 5,
    };

    public enum EColorSpace
    {
        Auto = 0,
        Gamma = 1,
        Linear = 2,
    };

    public enum EDeviceActivityLevel
    {
        /// <summary>
        /// Unknown uses -1, so it sits below every real level, which starts at Idle (0).
        /// </summary>
        k_EDeviceActivityLevel_Unknown = -1,
        k_EDeviceActivityLevel_Idle = 0,
        k_EDeviceActivityLevel_UserInteraction = 1,
        k_EDeviceActivityLevel_UserInteraction_Timeout = 2,
        k_EDeviceActivityLevel_Standby = 3,
    };

    public enum EGamepadTextInputLineMode
    {
        k_EGamepadTextInputLineModeSingleLine = 0,
        k_EGamepadTextInputLineModeMultipleLines = 1,
    };

    public enum EGamepadTextInputMode
    {
        k_EGamepadTextInputModeNormal = 0,
        k_EGamepadTextInputModePassword = 1,
        k_EGamepadTextInputModeSubmit = 2,
    };

    public enum EOverlayDirection
    {
        Up = 0,
        Down = 1,
        Left = 2,
        Right = 3,
        /// <summary>
        /// Count (4) equals the number of directions above it.
        /// </summary>
        Count = 4,
    };

    /// <summary>
    /// Invalid is 0, so a default-initialised role reads as Invalid.
    /// </summary>
    public enum ETrackedControllerRole
    {
        Invalid = 0,
        LeftHand = 1,
        RightHand = 2,
    };

    public enum ETrackedDeviceClass
    {
        Invalid = 0,
        HMD = 1,
        Controller = 2,
        /// <summary>
        /// TrackingReference skips 3; Count is 5, one past it, and Other stands apart at 1000.
        /// </summary>
        TrackingReference = 4,
        Count = 5,
        Other = 1000,
    };

    /// <summary>
    /// Values group by hundreds, with 1 for uninitialised, the 100s for calibrating and the 200s
    /// for running, so integer division by 100 gives the phase; for example, 201 / 100 = 2 means
    /// running.
    /// </summary>
    public enum ETrackingResult
    {
        Uninitialized = 1,
        Calibrating_InProgress = 100,
        Calibrating_OutOfRange = 101,
        Running_OK = 200,
        Running_OutOfRange = 201,
    };

    public enum ETrackingUniverseOrigin
    {
        TrackingUniverseSeated = 0,
        TrackingUniverseStanding = 1,
        TrackingUniverseRawAndUncalibrated = 2,
    };

    /// <summary>
    /// Values step by tens: 10 and 11 belong to the quit and wait stage, and 20 to the launched
    /// stage.
    /// </summary>
    public enum EVRApplicationTransitionState
    {
        VRApplicationTransition_None = 0,
        VRApplicationTransition_OldAppQuitSent = 10,
        VRApplicationTransition_WaitingForExternalLaunch = 11,
        VRApplicationTransition_NewAppLaunched = 20,
    };

    /// <summary>
    /// Single-bit values let several properties combine in one mask; for example, IsVisible |
    /// IsPressed = 2 | 8 = 10.
    /// </summary>
    public enum EVRComponentProperty
    {
        IsStatic = 1,
        IsVisible = 2,
        IsTouched = 4,
        IsPressed = 8,
        IsScrolled = 16,
    };

    public enum EVRControllerEventOutputType
    {
        ControllerEventOutput_OSEvents = 0,
        ControllerEventOutput_VREvents = 1,
    };

    public enum EVREye
    {
        Eye_Left = 0,
        Eye_Right = 1,
    };

    /// <summary>
    /// None (0) differs from Success (1), so a zero-initialised value never reads as Success.
    /// </summary>
    public enum EVRFirmwareError
    {
        None = 0,
        Success = 1,
        Fail = 2,
    };
}
