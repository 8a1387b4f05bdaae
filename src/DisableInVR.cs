/*
 * Keeps this object active only when enableInVr matches whether VR is on, and records that outcome
 * in IsActive.
 */
using UnityEngine;

public class DisableInVR : MonoBehaviour
{
	[SerializeField]
	private bool enableInVr;

	public bool IsActive { get; private set; }

	private void Awake()
	{
		IsActive = (enableInVr && Configure.Instance.VR) || (!enableInVr && !Configure.Instance.VR);

		gameObject.SetActive(IsActive);
	}
}
