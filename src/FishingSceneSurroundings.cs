/*
 * In VR, this spawns one randomly chosen surround prefab when the fishing scene is entered, unless
 * the local player is in the hut, and destroys it on exit. With VR off or no prefabs, the
 * component removes itself before subscribing to anything.
 */
using UnityEngine;

public class FishingSceneSurroundings : MonoBehaviour
{
	public GameObject[] surroundPrefabs;

	private GameObject active;

	private void Awake()
	{
		if ( !Configure.Instance.VR || surroundPrefabs == null || surroundPrefabs.Length == 0 )
		{
			Destroy(this);
			return;
		}

		FishingScene.onEnterScene += LoadRandom;
		FishingScene.onExitScene  += Unload;
	}

	private void OnDestroy()
	{
		FishingScene.onEnterScene -= LoadRandom;
		FishingScene.onExitScene -= Unload;
	}

	private void LoadRandom()
	{
		if ( !Configure.Instance.CurrentLevel.LocalPlayer.IsInHut )
			active = Instantiate(surroundPrefabs[Random.Range(0, surroundPrefabs.Length)]);
	}

	private void Unload()
	{
		if ( active )
		{
			Destroy(active);
			active = null;
		}
	}
}
