/*
 * Moves the object at a constant speed along a direction in world or local space and turns it
 * toward an optional target each frame. The gizmo draws that direction 3 units long.
 */
using UnityEngine;

public class SimpleCameraPath : MonoBehaviour
{
	public Vector3 moveDirection;
	public float moveSpeed;
	public Transform lookAtTarget;
	public Space moveSpace;

	private void Update()
	{
		transform.Translate(moveDirection.normalized * moveSpeed * Time.deltaTime, moveSpace);
		if (lookAtTarget)
		{
			transform.LookAt(lookAtTarget);
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;

		Vector3 dir = moveDirection.normalized * 3;
		if (moveSpace == Space.Self)
		{
			dir = transform.TransformDirection(moveDirection.normalized * 3);
		}
		Gizmos.DrawLine(transform.position, transform.position + dir);
	}
}
