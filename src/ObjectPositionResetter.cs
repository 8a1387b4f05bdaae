/*
 * Records the object's parent and world pose in Awake and restores them, stopping any Rigidbody
 * motion, each time FishingScene raises onEnterScene.
 */
using UnityEngine;

public class ObjectPositionResetter : MonoBehaviour
{
	public Vector3 startPos { get; protected set; }

	public Quaternion startRot { get; protected set; }

	private Transform originalParent;

	protected virtual void Awake()
	{
		originalParent = transform.parent;
		startPos = transform.position;
		startRot = transform.rotation;
		FishingScene.onEnterScene += ResetPosition;
	}

	protected virtual void OnDestroy()
	{
		// Unsubscribing keeps the static event from calling a destroyed object.
		FishingScene.onEnterScene -= ResetPosition;
	}

	public virtual void ResetPosition()
	{
		// The parent is restored first so that the stored world pose is applied under it.
		transform.parent = originalParent;
		transform.position = startPos;
		transform.rotation = startRot;
		Rigidbody body = gameObject.GetComponent<Rigidbody>();
		if (body)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
	}
}
