/*
 * A networked fishing hut that a player walks into to fish from its hole and later walks out of,
 * with door animations and sounds. The SyncVar occupied blocks clicks, and its hook resets the
 * outline layer. Entry is a chain of reached-destination handlers: SetAsDestination walks the
 * player to the entrance, ReachedEntrance moves them inside and claims the hut, and EnterHut
 * closes the door and starts drilling. ExitHut reverses this once the player is idle. The server
 * makes every connection an observer and rebuilds the list whenever a player joins.
 */
using System.Collections;
using System.Collections.Generic;
using NorvaDex;
using UnityEngine;
using UnityEngine.Networking;


[NetworkSettings(sendInterval = 0.5f)]
public class FishingHut : NetworkBehaviour, Clickable
{

	private void Start()
	{
		this.audioSource = base.GetComponent<AudioSource>();
		if (this.occupied)
		{
			this.anim.Play("Door_Close");
		}
		else
		{
			this.anim.Play("Door_Open");
		}
		if (NetworkServer.active)
		{
			// Only the server subscribes, matching the unsubscribe in OnDestroy.
			LevelScene.onPlayerJoined += new PlayerJoinLeaveEvent(this.PlayerJoined);
		}
		base.transform.parent = Configure.Instance.CurrentLevel.transform;
	}

	private void OnDestroy()
	{
		if (NetworkServer.active)
		{
			LevelScene.onPlayerJoined -= new PlayerJoinLeaveEvent(this.PlayerJoined);
		}
	}

	[Server]
	private void PlayerJoined(Player player)
	{
		// The event can reach a hut Unity has already destroyed; that case is skipped.
		if (this == null || base.gameObject == null)
		{
			return;
		}
		NetworkIdentity identity = base.GetComponent<NetworkIdentity>();
		identity.RebuildObservers(true);
	}

	private void OnMouseEnter()
	{
		if (!this.occupied)
		{
			this.hut.layer = LayerMask.NameToLayer("Outline");
		}
	}

	private void OnMouseExit()
	{
		this.hut.layer = LayerMask.NameToLayer("LevelScene");
	}

	public void PlayAudioClip(string clip, float delay = 0f)
	{
		AudioClipInfo clipInfo = SoundTable.GetClip(clip);
		this.audioSource.clip = clipInfo.clip;
		this.audioSource.volume = clipInfo.volume;
		this.audioSource.PlayDelayed(delay);
	}

	public void PlayAnimation(string animation)
	{
		this.anim.Play(animation);
		AudioClipInfo clip = SoundTable.GetClip((!(animation == "Door_Close")) ? "door_open" : "door_close");
		this.audioSource.clip = clip.clip;
		this.audioSource.volume = clip.volume;
		this.audioSource.Play();
	}

	public override bool OnCheckObserver(NetworkConnection conn)
	{
		// The per-connection check adds no one; OnRebuildObservers supplies the full set instead.
		return false;
	}

	public override bool OnRebuildObservers(HashSet<NetworkConnection> observers, bool initialize)
	{
		// Every non-null server connection becomes an observer.
		foreach (NetworkConnection connection in NetworkServer.connections)
		{
			if (connection != null)
			{
				observers.Add(connection);
			}
		}
		return true;
	}

	public void Clicked(RaycastHit hit)
	{
		if (ScreenManager.Instance.EventSystem.IsPointerOverGameObject())
		{
			return;
		}
		if (this.occupied)
		{
			return;
		}
		UserPlayer userPlayer = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		if (userPlayer.IsInHut)
		{
			return;
		}
		if (userPlayer.CurrentState != Player.PlayerState.Idle && userPlayer.CurrentState != Player.PlayerState.Aiming)
		{
			return;
		}
		this.SetAsDestination(userPlayer);
	}

	public void SetAsDestination(Player player)
	{
		player.SetMyHole(null);
		if (player.SetDestination(base.transform.position + base.transform.TransformDirection(this.entrance)))
		{
			player.onReachedDestination = new PlayerStateChangeEvent(this.ReachedEntrance);
		}
	}

	public void ReachedEntrance(Player player, Player.PlayerState state)
	{
		if (this.occupied)
		{
			return;
		}
		// Arriving more than 0.75 units from the entrance cancels entry and clears the handler.
		if (Vector3.Distance(player.transform.position, base.transform.position + base.transform.TransformDirection(this.entrance)) > 0.75f)
		{
			player.onReachedDestination = null;
			return;
		}
		// The handler is swapped so the next arrival, at the inside point, runs EnterHut.
		player.onReachedDestination = new PlayerStateChangeEvent(this.EnterHut);
		player.OverrideMovement(base.transform.position + this.inside);
		if (player.isLocalPlayer)
		{
			// Only the local player's instance claims the hut and takes its stored hole.
			player.SetHutOccupied(base.netId, true);
			if (this.hutHole != null)
			{
				player.SetMyHole(this.hutHole);
			}
		}
	}

	public void EnterHut(Player player, Player.PlayerState state)
	{
		if (player.CurrentState != Player.PlayerState.Idle && player.CurrentState != Player.PlayerState.Aiming)
		{
			return;
		}
		player.OperateHutDoor(this.netId, true);
		player.onReachedDestination = null;
		player.onExitFishing += new PlayerStateChangeEvent(this.ExitHut);
		this.anim.Play("Door_Close");
		// The closing sound is delayed until 0.2 seconds before the close clip ends.
		this.PlayAudioClip("door_close", this.anim.GetClip("Door_Close").length - 0.2f);
		if (player.isLocalPlayer)
		{
			if (Configure.Instance.VR)
			{
				FollowCamera followCamera = Configure.Instance.CurrentLevel.levelCamera.GetComponent<FollowCamera>();
				followCamera.SetVRZoom(2, true);
				followCamera.TeleportNear(player.transform.position);
			}
			if (this.hutHole != null)
			{
				player.SetMyHole(this.hutHole);
			}
			player.Drill();
		}
	}

	public void ExitHut(Player player, Player.PlayerState state)
	{
		if (this.hutHole == null)
		{
			// The first exit stores the player's drilled hole, so later entries reuse it.
			this.hutHole = player.MyHole;
		}
		player.onExitFishing -= new PlayerStateChangeEvent(this.ExitHut);
		player.OperateHutDoor(this.netId, false);
		player.SetMyHole(null);
		if (Configure.Instance.VR)
		{
			FollowCamera followCamera = Configure.Instance.CurrentLevel.levelCamera.GetComponent<FollowCamera>();
			followCamera.SetVRZoom(2, true);
			followCamera.TeleportNear(player.transform.position);
		}
		// The walk out starts only once the player is Idle; reaching the entrance then releases
		// the hut in ExitHutComplete.
		base.StartCoroutine(this.WaitForIdle(player));
	}

	private void ExitHutComplete(Player player, Player.PlayerState state)
	{
		player.onReachedDestination = null;
		player.SetHutOccupied(base.netId, false);
	}

	private IEnumerator WaitForIdle(Player player)
	{
		while (player.CurrentState != Player.PlayerState.Idle)
		{
			yield return null;
		}
		player.onReachedDestination = new PlayerStateChangeEvent(this.ExitHutComplete);
		player.OverrideMovement(base.transform.position + base.transform.TransformDirection(this.entrance));
		yield break;
	}

	private void SetOccupied(bool occupied)
	{
		this.occupied = occupied;
		// A freed hut goes back to the normal layer; becoming occupied leaves the layer unchanged.
		if (!occupied)
		{
			this.hut.layer = LayerMask.NameToLayer("LevelScene");
		}
	}

	private GameObject child;

	public Vector3 entrance;

	public Vector3 inside;

	[SerializeField]
	private Animation anim;

	private AudioSource audioSource;

	public GameObject hut;

	private DrillHole hutHole;

	[SyncVar(hook = "SetOccupied")]
	[HideInInspector]
	public bool occupied;
}
