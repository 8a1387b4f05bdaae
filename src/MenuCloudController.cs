/*
 * Keeps every cloud animation in step by saving the playback time in a shared static and
 * restarting from it on enable.
 */
using UnityEngine;

public class MenuCloudController : MonoBehaviour {
	
	Animator animator;
	/// <summary>
	/// Shared by all instances; whichever updates last sets the time the next enabled cloud resumes
	/// from.
	/// </summary>
	static float animatorNormalizedTime;


	void OnEnable ( )
	{
		if (!animator)
		{
			animator = GetComponent<Animator>();

		}
		animator.Play("cloud_mainBtn", 0, animatorNormalizedTime);
	}

	void Update(){
		animatorNormalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
	}
}
