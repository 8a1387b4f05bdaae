/*
 * Sets the character's body mesh, material and tint, shows the fishing rod in one hand, and spins
 * the model with mouse dragging. SetModel picks the mesh group and the material, then reapplies
 * the tint stored by SetColor. Rotation is a coroutine started on mouse-down that ends on
 * mouse-up.
 */
using UnityEngine;
using System.Collections;

public class FishermanSkinChange : MonoBehaviour {

	public float rotateSensitivity;
	private bool rotateChar = false;

	public Material[] materials;
	public SkinnedMeshRenderer skinRenderer;
	private GameObject fisherman;
	private Color currentColor;
	public GameObject leftHandRod;
	public GameObject rightHandRod;

    [SerializeField] private Mesh maleMesh;
    [SerializeField] private Mesh femaleMesh;

    /// <summary>
    /// Starts false, so the first SetModel with a number of 3 or less switches to the male mesh.
    /// </summary>
    bool isMale = false;

	private void OnEnable() {
		if(skinRenderer == null) {
			Destroy(this);
		}
	}

	/// <summary>
	/// Skin numbers start at 1. Numbers 1–3 use the male mesh and higher numbers use the female
	/// mesh, and the mesh is only reassigned when the group changes. The material index is the
	/// number minus one, clamped to the array. For example, skin 5 gives index 4, skin 0 gives 0,
	/// and a number past the end gives the last material.
	/// </summary>
	public void SetModel(int skinNumber) {
        if(isMale) {
            if(skinNumber > 3) {
                isMale = false;
                skinRenderer.sharedMesh = femaleMesh;
            }
        } else {
            if(skinNumber <= 3) {
                isMale = true;
                skinRenderer.sharedMesh = maleMesh;
            }
        }

		skinNumber = Mathf.Clamp(skinNumber -= 1, 0, materials.Length - 1);
		skinRenderer.material = materials[skinNumber];
		// Reapplies the stored tint, since the newly assigned material otherwise shows its own
		// color.
		SetColor(currentColor);
    }

	public void SetColor(Color col) {
		currentColor = col;
		skinRenderer.material.SetColor("_Color", col);
	}

	public void SetRodActive(bool leftHand) {
		leftHandRod.SetActive(leftHand);
		rightHandRod.SetActive(!leftHand);
	}

	//RotateChar
	public void StartRotating() {
		// Starts a drag only if the left button went down in the same frame as this call.
		if(Input.GetMouseButtonDown(0)) {
			StartCoroutine(RotateCharacter());
		}
	}

	/// <summary>
	/// Each frame turns the model about Y by the horizontal mouse movement times 0.1 × sensitivity.
	/// Moving 20 pixels left with sensitivity 5 gives +10 degrees. The release frame still applies
	/// its rotation before the loop exits.
	/// </summary>
	private IEnumerator RotateCharacter() {
		rotateChar = true;
		Vector3 curMouse = Input.mousePosition, prevMouse = curMouse;
		float mouseDeltaX;
		while(rotateChar) {
			curMouse = Input.mousePosition;
			mouseDeltaX = prevMouse.x - curMouse.x;
			mouseDeltaX *= (0.1f * rotateSensitivity);
			prevMouse = curMouse;
			transform.Rotate(0, mouseDeltaX, 0);
			if(Input.GetMouseButtonUp(0)) {
				rotateChar = false;
			}
			yield return null;
		}
	}
}
