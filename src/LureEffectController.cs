/*
 * Keeps a particle effect's mesh matched to the user's equipped lure: it applies the current lure
 * on Start and follows the inventory's equip event until destroyed.
 */
using UnityEngine;

public class LureEffectController : MonoBehaviour
{
	public ParticleSystem particles;

	[SerializeField]
	private Mesh[] lureMeshes;

	private void Start()
	{
		UserPlayerConfigure.Instance.UserInventory.onLureEquipped += OnLureEquip;
		OnLureEquip(ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedLure));
	}

	private void OnDestroy()
	{
		UserPlayerConfigure.Instance.UserInventory.onLureEquipped -= OnLureEquip;
	}

	private void OnLureEquip(ItemManager.Item item)
	{
		if (item != null)
		{
			// The item index is treated as 1-based and clamped: an index of 0 or 1 picks the first
			// mesh, and one past the end picks the last.
			particles.GetComponent<ParticleSystemRenderer>().mesh = lureMeshes[Mathf.Clamp(item.index - 1, 0, lureMeshes.Length - 1)];
		}
	}

	public void Play()
	{
		particles.Play();
	}
}
