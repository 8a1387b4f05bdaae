/*
 * Holds a jig's hook and bait attachment objects. Awake hides the colored hook and caches the
 * Rigidbody, so that SetKinematic can switch it and the optional extra parts together.
 */
using NorvaDex;
using UnityEngine;

public class Jig:MonoBehaviour
{
#pragma warning disable 649
	public GameObject baitParent;
	public GameObject defaultHook;
	public GameObject colorHook;
	private Rigidbody body;
	public Rigidbody extraParts;
#pragma warning restore 649
	private void Awake()
	{
		if(colorHook)
		{
			colorHook.SetActive(false);
		}
		body=GetComponent<Rigidbody>();
	}
	public void SetKinematic(bool kinematic)
	{
		body.isKinematic=kinematic;
		if(extraParts)
		{
			extraParts.isKinematic=kinematic;
		}
	}
}
