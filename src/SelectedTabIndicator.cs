/*
 * Slides a UI indicator sideways to line up with a chosen tab while keeping its own height. MoveTo
 * stops any slide in progress before starting a new one, so only one coroutine moves the indicator
 * at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectedTabIndicator : MonoBehaviour 
{
    Coroutine currentRoutine;
    RectTransform myTrans;
    public float moveTime;

    void Start () 
    {
        myTrans = GetComponent<RectTransform>();
    }

    public void MoveTo(RectTransform tab)
    {
        if(currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
        }
        currentRoutine = StartCoroutine(MoveTowards(tab));
    }

    IEnumerator MoveTowards(RectTransform target)
    {
        float timer = 0f;
        float position = 0f;

        // A moveTime of zero skips the loop, avoiding the division by zero, and snaps straight to
        // the target.
        if(moveTime == 0f)
        {
            timer = 1f;
        }

        var targetPos = new Vector3(target.position.x, myTrans.position.y, target.position.z);
        while(timer < 1f)
        {
            timer += Time.unscaledDeltaTime / moveTime;
            // The square root eases the motion out; for example, when timer is 0.25 the lerp
            // factor is already 0.5.
            position = Mathf.Sqrt(timer);
            transform.position = Vector3.Lerp(myTrans.position, targetPos, position);

            yield return null;
        }
        myTrans.position = targetPos;
        currentRoutine = null;
    }
}
