/*
 * Projects a marker at a point, showing either the player's walk destination or a drill spot
 * styled by whether drilling is allowed. SetActive gates the other setters, which return early
 * while the marker is inactive. While active, SetAlpha shows the cantDrill material at full alpha
 * whatever value is passed.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


[RequireComponent(typeof(Animator))]
[NetworkSettings(sendInterval = 0.5f)]
public class DestinationProjector : NetworkBehaviour
{

	public bool isActive { get; private set; }

	public Material defaultDestination;

	public Material drillMaterial;

	public Material cantDrill;

	private Animator animator;

	private Projector projector;

	private void Awake()
	{
		this.animator = base.GetComponent<Animator>();
		this.projector = base.GetComponent<Projector>();
		if (!this.projector)
		{
			// Every method uses the projector, so without one the component removes itself.
			UnityEngine.Object.Destroy(this);
		}
	}

	public void SetActive(bool active)
	{
		if (!active)
		{
			this.projector.material.SetFloat("_Alpha", 0f);
		}
		this.isActive = active;
	}

	public void SetEnabled(bool active)
	{
		// Applies only when the request matches isActive, so an inactive projector can be hidden
		// but not shown.
		if (this.isActive == active)
		{
			this.projector.enabled = active;
		}
	}

	public void SetMoveMaterial()
	{
		if (!this.isActive)
		{
			return;
		}
		this.projector.material = this.defaultDestination;
		this.animator.Play("Default");
	}

	public void SetAlpha(float alpha)
	{
		if (!this.isActive)
		{
			return;
		}
		if (this.projector.material == this.cantDrill)
		{
			this.projector.enabled = true;
			this.projector.material.SetFloat("_Alpha", 1f);
			return;
		}
		this.projector.enabled = (alpha > 0f);
		this.projector.material.SetFloat("_Alpha", alpha);
	}

	public void SetDrillMaterial(bool canDrill)
	{
		if (!this.isActive)
		{
			return;
		}
		// The default destination material is faded to zero before switching; the cant-drill
		// branch restarts the indicator animation from its first frame.
		this.defaultDestination.SetFloat("_Alpha", 0f);
		if (canDrill)
		{
			this.projector.material = this.drillMaterial;
			this.animator.Play("Default");
		}
		else
		{
			this.animator.Play("indicator", 0, 0f);
			this.SetAlpha(1f);
			this.projector.material = this.cantDrill;
		}
	}

	public void SetPosition(Vector3 pos)
	{
		if (!this.isActive)
		{
			return;
		}
		base.transform.position = pos + Vector3.up * 10f;
	}
}
