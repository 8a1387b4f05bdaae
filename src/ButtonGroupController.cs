/*
 * Shows or hides a group of ButtonTogglers together: the group is shown while at least one
 * registered button is interactable and hidden when none is. Buttons register themselves and
 * report changes through stateChanged, which calls ToggleObject. Each button's list index maps to
 * one bit of activeFlags. The group animator plays Show when the mask turns nonzero and Hide when
 * it turns zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonGroupController: MonoBehaviour
{
	public Animator buttonGroupAnimator;

    private List<ButtonToggler> objects;
    private int activeFlags;
    public bool startHidden = true;

    private bool displaying;

    private void Awake()
    {
         objects = new List<ButtonToggler>();

         if (!buttonGroupAnimator)
         {
			buttonGroupAnimator = GetComponent<Animator>();
         }
    }

    void OnEnable()
    {
		for (int i = 0; i < objects.Count; ++i)
		{
			objects[i].stateChanged += new ButtonToggler.ButtonStateEvent(ToggleObject);
		}

		// Each enable starts hidden, with the Hide animation jumped straight to its end.
		HideObjects(true);
	}

	void OnDisable()
	{
		for (int i = 0; i < objects.Count; ++i)
		{
			objects[i].stateChanged -= ToggleObject;
		}
	}

    #region public

	public void RegisterObject(ButtonToggler obj, bool active)
	{
		if (objects.Contains(obj))
		{
			return;
		}

		objects.Add(obj);
		obj.stateChanged += new ButtonToggler.ButtonStateEvent(ToggleObject);
		// A new button starts hidden at once until the group is shown.
		obj.HideObject(0);
    }

    public void ToggleObject(ButtonToggler obj, bool active)
    {
        int objectBit = 0;

        for (int i = 0; i < objects.Count; ++i)
        {
            if (objects[i] == obj)
            {
                // Example: the third registered button (index 2) owns bit 4, and a button not in
                // the list gets 0 and changes no flags.
                objectBit = (1 << i);
				break;
            }
        }

		if (active && (objectBit & activeFlags) == 0)
		{
			activeFlags += objectBit;
		}
		else if (!active && (objectBit & activeFlags) != 0)
		{
			activeFlags -= objectBit;
		}

        // Only transitions animate, so a second active button while already displaying plays
        // nothing.
        if (displaying && activeFlags == 0)
        {
            HideObjects();
        }
        else if (!displaying && activeFlags != 0)
        {
            DisplayObjects();
        }
    }

    #endregion

    #region private

    private void HideObjects(bool instant = false)
    {
		if (instant == true)
		{
			StartCoroutine(Hide(1));
		}
		else
		{
			StartCoroutine(Hide());
		}
    }

    private void DisplayObjects(bool instant = false)
    {
        if (instant == true)
        {
            StartCoroutine(Show(1));
        }
        else
        {
            StartCoroutine(Show());
        }
    }

    private IEnumerator Hide(float normalizedTime = 0)
    {
		displaying = false;

		buttonGroupAnimator.Play("Hide", 0, normalizedTime);

		for (int i = 0; i < objects.Count; ++i)
		{
			objects[i].HideObject();
		}

		yield return null;
	}

	private IEnumerator Show(float normalizedTime = 0)
	{
		displaying = true;

		buttonGroupAnimator.Play("Show", 0, normalizedTime);

		for (int i = 0; i < objects.Count; ++i)
		{
			objects[i].DisplayObject();
		}

		yield return null;
	}

	#endregion
}
