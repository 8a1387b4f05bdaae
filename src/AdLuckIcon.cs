/*
 * Shows a luck-bonus icon while Configure.Instance.luckTimer is positive. Update runs a
 * three-state cycle: hidden, then shown, then blinking once 15 or fewer remain, then hidden again
 * at 0. Each change fires one animator trigger.
 */
using UnityEngine;
using NorvaDex;

public class AdLuckIcon : MonoBehaviour {

	public Animator animator;
	public bool visible;
	public bool endIsNear;

	void Awake()
	{
		// Starts at the end of the Hide animation, so the icon is hidden until a timer runs.
		// animator must be assigned before Awake runs.
		animator.Play("Hide", 0, 1);
	}

	void Reset()
	{
		animator = GetComponent<Animator>();
	}

	void Update()
	{
		if(visible)
		{
			// Hiding happens only from the blinking state. If the timer falls from 20 to 0 in one
			// frame, the first frame starts the blink and the next frame hides the icon.
			if(endIsNear && Configure.Instance.luckTimer <= 0)
			{
				visible = false;
				endIsNear = false;
				animator.SetTrigger("Hide");
			} else if(!endIsNear &&  Configure.Instance.luckTimer <= 15)
			{
				endIsNear = true;
				animator.SetTrigger("StartBlink");
			}
		} else
		{
			if(Configure.Instance.luckTimer > 0)
			{
				visible = true;
				endIsNear = false;
				animator.SetTrigger("Show");
			}
		}
	}

	
	
}
