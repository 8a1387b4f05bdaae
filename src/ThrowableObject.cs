/*
 * An object the VR hand can grab with the pointer, carry and throw (the slush scoop). While grabbed it
 * follows the hand at the point where it was grabbed; let go, it flies on with the hand's last velocity
 * and raises onThrowed. ResetPosition puts it back where it started.
 */
using UnityEngine;

public class ThrowableObject : MonoBehaviour
{
    public delegate void ThrowEvent();
    public event ThrowEvent onThrowed;

    public bool grabbed { get; private set; }
    public Vector3 startPos { get; private set; }

    private Quaternion startRotation;
    private Rigidbody body;
    private Transform hand;
    private Vector3 grabOffset;
    private GameObject pointer;
    private Vector3 velocity;
    private Vector3 lastPosition;

    void Awake()
    {
        body = GetComponent<Rigidbody>();
        startPos = transform.position;
        startRotation = transform.rotation;
    }

    public void StartDrag(Transform hand, Vector3 grabPoint, GameObject pointerObject)
    {
        this.hand = hand;
        grabOffset = hand.InverseTransformPoint(transform.position) - hand.InverseTransformPoint(grabPoint);
        pointer = pointerObject;
        if (pointer)
            pointer.SetActive(false);
        if (body)
            body.isKinematic = true;
        lastPosition = transform.position;
        velocity = Vector3.zero;
        grabbed = true;
    }

    public void StopDrag()
    {
        if (!grabbed)
            return;
        grabbed = false;
        hand = null;
        if (pointer)
            pointer.SetActive(true);
        if (body)
        {
            body.isKinematic = false;
            body.velocity = velocity;
        }
        if (onThrowed != null)
            onThrowed();
    }

    public void ResetPosition()
    {
        transform.position = startPos;
        transform.rotation = startRotation;
        if (body)
            body.velocity = Vector3.zero;
    }

    void Update()
    {
        if (!grabbed || !hand)
            return;
        transform.position = hand.TransformPoint(grabOffset);
        if (Time.deltaTime > 0f)
            velocity = (transform.position - lastPosition) / Time.deltaTime;
        lastPosition = transform.position;
    }
}
