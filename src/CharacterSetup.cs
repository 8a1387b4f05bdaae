/*
 * Serves character customization assets, namely colors, hat prefabs and male or female materials,
 * from arrays set in the Unity inspector through one shared component. Lookups by index treat
 * out-of-range input differently for each kind of asset: colors fall back to clear, while hats and
 * explicit material indexes are clamped into range.
 */
using UnityEngine;
using System;

public class CharacterSetup : MonoBehaviour
{
	[SerializeField]
	private Color[] colors;
	[SerializeField]
	private GameObject[] hats;
	[SerializeField]
	private Material[] maleMaterials;
	[SerializeField]
	private Material[] femaleMaterials;
		
	private static CharacterSetup instance;
		
	void Awake ()
	{
        // A second component is destroyed in Awake when Game.characterSetup already refers to
        // another one, so it never replaces the shared instance.
        if(Game.characterSetup != null && Game.characterSetup != this)
		{
			Destroy(this);
			return;
		}

		instance = this;
	}
	
	public int HatCount { get { return hats.Length; } }
	public int ColorCount { get { return colors.Length; } }
	
	public static Vector3 HatPosition { get { return new Vector3(-0.1336f, 0.007f, 0.0043f); } }
	public static Quaternion HatRotation { get { return Quaternion.Euler(359.412f, 250.6015f, 270.0767f); } }
	
	/// <summary>
	/// When no instance has registered yet, this creates a bare GameObject carrying the component,
	/// so the getter does not return null.
	/// </summary>
	public static CharacterSetup Instance { get { 
			if (instance == null)
				instance = new GameObject("CharacterSetup").AddComponent<CharacterSetup>();
			return instance;
		} }
		
	public Color GetColor(int index)
	{
		if (index < 0 || index >= colors.Length)
			return Color.clear;
		
		return colors[index];
	}
	public GameObject GetHat(int index)
	{
		index = Mathf.Clamp(index, 0, hats.Length - 1);
		if (hats[index] == null)
			return null;
		
		// Returns a new clone of the prefab, so each caller owns its own hat object.
		return Instantiate(hats[Mathf.Clamp(index, 0, hats.Length - 1)]);
	}
	public Material GetMaterial(bool isMale, int index = -1)
	{
		Material[] materials = isMale ? maleMaterials : femaleMaterials;
		
		if (materials == null || materials.Length == 0)
			return null;
		
		// An index of -1 picks a random material. Any other index is clamped, so index 7 with
		// three materials gives index 2.
		if (index == -1)
			index = UnityEngine.Random.Range(0, materials.Length);
		else
			index = Mathf.Clamp(index, 0, materials.Length - 1);
		
		if (materials == null || materials.Length == 0)
			return null;
		
		return materials[index];
	}
	
}
