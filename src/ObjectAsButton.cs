/*
 * Lets a 3D object act as a UI button: a click forwards a pointer click to buttonToSimulate. The
 * object's highlight follows that button's rod-state activity, and outside VR it is switched on at
 * Start.
 */
using NorvaDex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(HighlightObject))]
public class ObjectAsButton : MonoBehaviour, Clickable
{
	private HighlightObject boxHighlight;

	private ActiveOnRodState buttonActive;

	public Button buttonToSimulate;

	[SerializeField]
	protected string errorMessageVR;

	protected virtual void Start()
	{
		boxHighlight = GetComponent<HighlightObject>();
		buttonActive = buttonToSimulate.GetComponent<ActiveOnRodState>();
		buttonActive.stateChanged += SetActive;
		if (!Configure.Instance.VR)
		{
			SetActive(null, true);
		}
	}

	private void OnDestroy()
	{
		if (buttonActive)
		{
			buttonActive.stateChanged -= SetActive;
		}
	}

	public void SetActive(ButtonToggler toggler, bool active)
	{
		// Forcing a mouse-exit first clears any highlight left showing when the highlight is
		// disabled.
		if (!active)
		{
			boxHighlight.OnMouseExit();
		}

		boxHighlight.enabled = active;
	}

	public virtual void Clicked(RaycastHit hit)
	{
		// A click while the highlight is disabled shows the VR error message for 7 seconds in VR
		// and is otherwise ignored.
		if (!boxHighlight.enabled)
		{
			if (Configure.Instance.VR)
			{
				VRTutorial.Instance.Show(errorMessageVR, 0f, 0f);
				VRTutorial.Instance.SetHideTime(7f);
			}

			return;
		}

		buttonToSimulate.OnPointerClick(new PointerEventData(ScreenManager.Instance.EventSystem));
	}
}
