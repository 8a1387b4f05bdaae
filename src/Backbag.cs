/*
 * Moves the backpack model between the character's back and the ground. Start records the parent
 * and the local pose. PrepareDetach, then Detach (directly or after WaitForDetach's 3.16-second
 * delay), moves it up one level in the hierarchy and eases it down flat while it opens.
 * PrepareAttach then Attach close it and ease it back to the recorded pose. It also plays
 * sound-table clips through its AudioSource.
 */
using UnityEngine;
using System.Collections;

public class Backbag : MonoBehaviour
{
    Transform parent;
    Vector3 startPosition;
    Vector3 forward;

    Quaternion startRotation;
    public Animator animator;

    private AudioSource audioSource;

    private WaitForSeconds wait = new WaitForSeconds(3.16f);

    void Start()
    {
        parent = transform.parent;
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;

        animator = GetComponent<Animator>();
    }

    public void PlayClip(string clip)
    {
        // The AudioSource is looked up lazily. If there is none, the clip request is silently
        // ignored.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                return;
            }
        }
        AudioClipInfo info = SoundTable.GetClip(clip);
        audioSource.clip = info.clip;
        audioSource.volume = info.volume;
        audioSource.Play();
    }

    public void PrepareDetach()
    {
        // A world point one unit ahead, saved so Detach can still face the original direction
        // after the parent has moved.
        forward = transform.position + transform.forward;
    }

    public IEnumerator WaitForDetach()
    {
        yield return wait;
        Detach();
    }

    public void Detach()
    {
        // A null parent means the bag is already detached, so a second call does nothing.
        if (transform.parent == null)
        {
            return;
        }
        transform.parent = parent.parent;
        transform.LookAt(forward);
        animator.SetBool("OpenBackbag", true);
        StartCoroutine(Detaching());
    }

    public void PrepareAttach(float time)
    {
        animator.SetBool("OpenBackbag", false);
        // Starts the closing state at the given normalized time, so it stays in step with the
        // character's animation.
        animator.Play("BackbagOpenToClose", 0, time);

        iTween.MoveAdd(gameObject, -Vector3.forward * 0.15f, 1.5f);
    }

    private IEnumerator Detaching()
    {
        float timer = 0f;
        while (timer < 1f)
        {
            // Each frame lerps from the current pose toward the target with a growing t. It
            // reaches the target when t hits 1, about one second in.
            timer = Mathf.Clamp01(timer + Time.deltaTime);
            transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, timer);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(Vector3.right * 90), timer);
            yield return null;
        }
    }

    public void Attach()
    {
        transform.parent = parent;
        StartCoroutine(ResetPositions());
    }

    public void SkipToFishingState()
    {
        Detach();
    }

    private IEnumerator ResetPositions()
    {
        float timer = 0;
        while (timer < 1f)
        {
            // t grows twice as fast as in Detaching, so the return takes about half a second.
            timer += 2 * Time.deltaTime;
            transform.localPosition = Vector3.Lerp(transform.localPosition, startPosition, timer);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, startRotation, timer);
            yield return null;
        }
    }
}
