// Stand-in for the VRTK toolkit components src/VRTK lacks: VR is off in this build, so these are plain components that keep values.
using UnityEngine;

namespace VRTK
{
    public class VRTK_ControllerActions : MonoBehaviour
    {
        public void TriggerHapticPulse(ushort strength) { }
    }

    public class VRTK_UIGraphicRaycaster : MonoBehaviour { }

    public class VRTK_UIPointer : MonoBehaviour
    {
        public static void SetWorldCanvas(Canvas canvas)
        {
            if (canvas != null && canvas.GetComponent<VRTK_UIGraphicRaycaster>() == null) canvas.gameObject.AddComponent<VRTK_UIGraphicRaycaster>();
        }
    }
}

namespace VRTK.UnityEventHelper
{
    // PopupMarketBuy imports this namespace and uses nothing from it; a namespace needs one type to exist.
    public static class UnityEventHelperNamespace { }
}
