/*
 * Shows the drill model that matches the equipped drill and reacts to clicks on it. Awake hides
 * the tooltip, subscribes ChangeDrill to the inventory's drill-equipped event (removed again in
 * OnDestroy) and applies the current drill at once. A click adds a spinning RotateMe component
 * when the scene agrees to leave through the drill and the player is not in a hut. OnDisable
 * strips those rotators and hides the secondary hole.
 */
using UnityEngine;

public class FishingSceneDrills:MonoBehaviour,Clickable
{
#pragma warning disable 649
	[SerializeField]
	private GameObject lightDrill;
	[SerializeField]
	private GameObject mediumDrill;
	[SerializeField]
	private GameObject heavyDrill;
	[SerializeField]
	private GameObject mediumDrill2;
	[SerializeField]
	private GameObject heavyDrill2;
	[SerializeField]
	private FishingScene scene;
	[SerializeField]
	private Animation drillsAnimation;
	[SerializeField]
	private GameObject secondaryHole;
#pragma warning restore 649
	public GameObject tooltip;
	private void Awake()
	{
		tooltip.SetActive(false);
		UserPlayerConfigure.Instance.UserInventory.onDrillEquipped+=ChangeDrill;
		ChangeDrill(ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedDrill));
		if(Configure.Instance.VR)
		{
			gameObject.AddComponent<HighlightObject>();
		}
	}
	private void OnDisable()
	{
		secondaryHole.SetActive(false);
		RotateMe[] rotators=gameObject.GetComponents<RotateMe>();
		if(rotators!=null && rotators.Length>0)
		{
			for(int i=0;i<rotators.Length;i++)
			{
				Destroy(rotators[i]);
			}
		}
	}
	private void OnDestroy()
	{
		UserPlayerConfigure.Instance.UserInventory.onDrillEquipped-=ChangeDrill;
	}
	private void ChangeDrill(ItemManager.Item item)
	{
		// Each of the five models is active only for its own index from 1 to 5, so any other index
		// hides them all.
		lightDrill.SetActive(item.index==1);
		mediumDrill.SetActive(item.index==2);
		heavyDrill.SetActive(item.index==3);
		mediumDrill2.SetActive(item.index==4);
		heavyDrill2.SetActive(item.index==5);
	}
	public void Clicked(RaycastHit hit)
	{
		if(scene.LeaveSceneFromDrill() && !scene.playerLogic.player.IsInHut)
		{
			gameObject.AddComponent<RotateMe>().rotation=-Vector3.up*250f;
		}
	}
}
