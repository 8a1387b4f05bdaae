/*
 * A drilled fishing hole that holds a small fish stock, freezes over after a temperature-based
 * delay while unoccupied, and attaches itself to the level once it has loaded. Occupancy changes
 * go through a network command issued by the server, and each real change restarts the freeze
 * timer. The fish stock refills one fish at a time, with a flag keeping a single refill coroutine
 * running.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;


public class DrillHole : NetworkBehaviour
{

	public bool Occupied
	{
		get
		{
			return this.occupied;
		}
		set
		{
			// On clients the setter does nothing; only the server changes occupancy.
			if (base.isServer)
			{
				this.CallCmd_SetOccupied(value);
			}
		}
	}

	/// <summary>
	/// If SendCommand returns false, the command body runs locally instead.
	/// </summary>
	public void CallCmd_SetOccupied(bool value) { if (!SendCommand("Cmd_SetOccupied", value)) Cmd_SetOccupied(value); }

	[Command]
	private void Cmd_SetOccupied(bool value)
	{
		if (this.occupied != value)
		{
			this.occupied = value;
			this.ResetFreezing();
		}
	}

	private void Awake()
	{
		if (NetworkServer.active || !Configure.Instance.IsOnline)
		{
			// The stock is rolled only on the server or offline, giving 3 to 9 because the integer
			// Range excludes its upper bound.
			this.fishAmount = (byte)UnityEngine.Random.Range(3, 10);
		}
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		this.ResetFreezing();
	}

	private void Start()
	{
		base.StartCoroutine(this.WaitForLevelLoad());
	}

	private IEnumerator WaitForLevelLoad()
	{
		while (Configure.Instance.CurrentLevel == null)
		{
			yield return null;
		}
		if (!this.ColliderEnabled)
		{
			UnityEngine.Object.Destroy(base.GetComponent<Collider>());
		}
		base.transform.parent = Configure.Instance.CurrentLevel.transform;
		Configure.Instance.CurrentLevel.AddDrillHole(this);
		base.gameObject.layer = LayerMask.NameToLayer("Holes");
		yield break;
	}

	private IEnumerator IncreaseFishes()
	{
		// Waits 4 to 9 periods of 20 seconds, 80 to 180 seconds in total, then adds one fish
		// capped at MAX_FISH.
		int waitCount = UnityEngine.Random.Range(4, 10);
		while (waitCount > 0)
		{
			waitCount--;
			yield return this.wait;
		}
		this.fishAmount = (byte)Mathf.Clamp((int)(this.fishAmount += 1), 0, MAX_FISH);
		this.increasingFishes = false;
		yield break;
	}

	public void StartIncreaseFishes()
	{
		if (!this.increasingFishes)
		{
			this.increasingFishes = true;
			base.StartCoroutine(this.IncreaseFishes());
		}
	}

	public void ChangeChild(bool active)
	{
		base.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer(active ? "Outline" : "LevelScene");
	}

	public void SetFishAvailability(Fishes fishType, bool available)
	{
		if (available)
		{
			this.fishMask |= (int)fishType;
		}
		else
		{
			this.fishMask &= ~(int)fishType;
		}
	}

	public void MoveUp()
	{
		this.maxY = Configure.Instance.CurrentLevel.ActiveTerrain.SampleHeight(base.transform.position);
		base.StartCoroutine(this.RisingUp());
	}

	private IEnumerator RisingUp()
	{
		float move = 0f;
		while (base.transform.position.y < this.maxY)
		{
			// Rises at most deltaTime/40 per frame and never past the sampled terrain height, for
			// example about 0.00042 units per frame at 60 frames per second.
			move = Mathf.Clamp(Time.deltaTime / 40f, 0f, this.maxY - base.transform.position.y);
			base.transform.position += Vector3.up * move;
			yield return null;
		}
		yield break;
	}

	public void ResetFreezing()
	{
		if (OnlineGameManager.Instance)
		{
			// The freeze delay is (60 + Temperature) times 2.1 to 2.6, so a temperature of -10
			// freezes the hole 105 to 130 seconds after the reset.
			this.freezeTime = Time.time + (60 + OnlineGameManager.Instance.Temperature) * UnityEngine.Random.Range(2.1f, 2.6f);
		}
	}

	public bool isFrozen
	{
		get
		{
			// An occupied hole never counts as frozen.
			return this.freezeTime < Time.time && !this.occupied;
		}
	}

	[SyncVar]
	private bool occupied = true;

	private float maxY;

	public int fishMask = -1;

	public const byte MAX_FISH = 10;

	public byte fishAmount;

	[SyncVar]
	[HideInInspector]
	public byte Size;

	[HideInInspector]
	[SyncVar]
	public bool ColliderEnabled = true;

	private bool increasingFishes;

	private WaitForSeconds wait = new WaitForSeconds(20f);

	private float freezeTime;
}
