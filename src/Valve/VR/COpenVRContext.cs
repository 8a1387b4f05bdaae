/*
 * Holds one native pointer for each OpenVR interface, from the system interface through
 * screenshots; p aliases System.IntPtr, so every field is an unmanaged address.
 */
using p = System.IntPtr;

namespace Valve.VR
{

    public struct COpenVRContext
    {
        public p m_pVRSystem;
        public p m_pVRChaperone;
        public p m_pVRChaperoneSetup;
        public p m_pVRCompositor;
        public p m_pVROverlay;
        public p m_pVRResources;
        public p m_pVRRenderModels;
        public p m_pVRExtendedDisplay;
        public p m_pVRSettings;
        public p m_pVRApplications;
        public p m_pVRTrackedCamera;
        public p m_pVRScreenshots;
    };
}
