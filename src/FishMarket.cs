/*
 * Lets the local player walk to a market building and open a popup there: the fish-selling popup
 * in free play, otherwise the gear-buying popup. A click sets the entrance, the building position
 * plus shopEntrance, as the walk destination. EnterShop runs on arrival and checks the distance
 * again. In VR, extra handlers hold back auto-teleport until the next destination is set, teleport
 * the camera to the entrance, and place the popup in the world, closing it when the player sets a
 * new destination. popupDisplaying blocks a second popup while one is open.
 */
using NorvaDex;
using UnityEngine;


public class FishMarket : MonoBehaviour, Clickable
{

	private void Start()
	{
		Configure.Instance.CurrentLevel.MarketPosition = base.transform.position;
	}

	/// <summary>
	/// Picks one of four source objects, winter or non-winter and open or closed, and copies its
	/// mesh and materials onto this object. A missing source logs an error and changes nothing.
	/// </summary>
	private void SetMesh(Season season, bool isOpen)
	{
		GameObject meshSource;
		if (isOpen)
		{
			if (season == Season.Winter)
			{
				meshSource = this.winter_open;
			}
			else
			{
				meshSource = this.spring_open;
			}
		}
		else if (season == Season.Winter)
		{
			meshSource = this.winter_closed;
		}
		else
		{
			meshSource = this.spring_closed;
		}
		if (!meshSource)
		{
			Debug.LogError(string.Concat(new object[]
			{
				"Shop mesh for ",
				season,
				", isOpen: ",
				isOpen,
				" NOT FOUND!"
			}));
			return;
		}
		base.GetComponent<MeshFilter>().mesh = meshSource.GetComponent<MeshFilter>().sharedMesh;
		base.GetComponent<MeshRenderer>().materials = meshSource.GetComponent<MeshRenderer>().sharedMaterials;
	}

	private void OnMouseEnter()
	{
		base.gameObject.layer = LayerMask.NameToLayer("Outline");
	}

	private void OnMouseExit()
	{
		base.gameObject.layer = LayerMask.NameToLayer("LevelScene");
	}

	public void Clicked(RaycastHit hit)
	{
		if (ScreenManager.Instance.EventSystem.IsPointerOverGameObject())
		{
			return;
		}
		UserPlayer userPlayer = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		// Only an idle or aiming player can use the market.
		if (userPlayer.CurrentState != Player.PlayerState.Idle && userPlayer.CurrentState != Player.PlayerState.Aiming)
		{
			return;
		}
		userPlayer.SetMyHole(null);
		float distance = Vector3.Distance(userPlayer.transform.position, base.transform.position + this.shopEntrance);
		// Within 1.5 units of the entrance, the shop opens at once without a walk.
		if (distance < 1.5f)
		{
			this.EnterShop(userPlayer, Player.PlayerState.Idle);
			this.TeleportToShop(userPlayer, Player.PlayerState.Idle);
		}
		else if (userPlayer.SetDestination(base.transform.position + this.shopEntrance))
		{
			// Plain assignment replaces any reached handler left from an earlier target.
			userPlayer.onReachedDestination = new PlayerStateChangeEvent(this.EnterShop);
			if (Configure.Instance.VR)
			{
				userPlayer.allowAutoTeleport = false;
				userPlayer.onReachedDestination += new PlayerStateChangeEvent(this.TeleportToShop);
				userPlayer.onSetDestination += new PlayerStateChangeEvent(this.AllowTeleport);
			}
		}
	}

	private void AllowTeleport(Player player, Player.PlayerState state)
	{
		((UserPlayer)player).allowAutoTeleport = true;
		player.onSetDestination -= new PlayerStateChangeEvent(this.AllowTeleport);
	}

	private void TeleportToShop(Player player, Player.PlayerState state)
	{
		if (!Configure.Instance.VR)
		{
			return;
		}
		player.onSetDestination -= new PlayerStateChangeEvent(this.AllowTeleport);
		FollowCamera followCamera = Configure.Instance.CurrentLevel.levelCamera.GetComponent<FollowCamera>();
		followCamera.SetVRZoom(1, false);
		// The camera lands farther out along the entrance offset, scaled by 1.5 plus the camera's
		// vertical scale. It faces along -shopEntrance, from the entrance back toward the
		// building.
		followCamera.TeleportTo(base.transform.position + this.shopEntrance * (1.5f + followCamera.transform.lossyScale.y), base.transform.position - (base.transform.position + this.shopEntrance));
	}

	private void EnterShop(Player player, Player.PlayerState state)
	{
		if (this.popupDisplaying)
		{
			return;
		}
		this.popupDisplaying = true;
		float distance = Vector3.Distance(player.transform.position, base.transform.position + this.shopEntrance);
		// Arriving more than 1.5 units from the entrance leaves without a popup and frees the
		// guard for the next try.
		if (distance > 1.5f)
		{
			this.popupDisplaying = false;
			return;
		}
		// Clearing the reached handler stops the shop from reopening on a later arrival.
		player.onReachedDestination = null;
		if (Game.CurrentCompetition.competitionType == CompetitionType.Free)
		{
			FishMarketPopup fishMarketPopup = (FishMarketPopup)ScreenManager.Instance.PushPopup("PopupFishMarket", string.Empty, string.Empty, string.Empty);
			fishMarketPopup.OnClose += delegate(bool ok)
			{
				((UserPlayer)player).allowAutoTeleport = true;
				player.onSetDestination -= new PlayerStateChangeEvent(this.ClosePopup);
				this.popupDisplaying = false;
				this.marketPopup = null;
			};
			fishMarketPopup.Init();
			this.marketPopup = fishMarketPopup;
		}
		else
		{
			this.marketPopup = ScreenManager.Instance.PushPopup("MarketBuyPopup", string.Empty, string.Empty, string.Empty);
			this.marketPopup.OnClose += delegate(bool ok)
			{
				((UserPlayer)player).allowAutoTeleport = true;
				player.onSetDestination -= new PlayerStateChangeEvent(this.ClosePopup);
				this.popupDisplaying = false;
				this.marketPopup = null;
			};
		}
		if (Configure.Instance.VR)
		{
			ScreenToVR screenToVR = this.marketPopup.transform.root.GetComponentFromChildrenRecursive<ScreenToVR>();
			// In VR the popup sits 1.2 up and 6 forward in the building's local space, scaled to
			// 0.0075.
			screenToVR.manualPosition = base.transform.position + base.transform.TransformDirection(new Vector3(0f, 1.2f, 6f));
			screenToVR.manualScale = 0.0075f;
			screenToVR.manualRotationQuat = Quaternion.LookRotation(-base.transform.up, Vector3.up);
			player.onSetDestination += new PlayerStateChangeEvent(this.ClosePopup);
		}
	}

	private void ClosePopup(Player player, Player.PlayerState state)
	{
		if (this.marketPopup)
		{
			this.marketPopup.ClosePopup(false);
			this.marketPopup = null;
		}
	}

	public GameObject winter_closed;

	public GameObject winter_open;

	public GameObject spring_closed;

	public GameObject spring_open;

	public Material childMaterial;

	public Vector3 shopEntrance;

	private bool popupDisplaying;

	private PopupScreen marketPopup;
}
