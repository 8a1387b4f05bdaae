/*
 * Models ice forming on a surface as the alpha of its own material. While freezing, the amount
 * rises every 0.2 s in proportion to the negative of the online temperature, clamped to between 0
 * and maxAlpha. RemoveSlush takes some away, and SlushPercent reports how full the surface is.
 */
using UnityEngine;
using System.Collections;
using NorvaDex;

public class Slush : MonoBehaviour
{
	public float speedMultiplier;
	public float maxAlpha;

	private bool isFreezing;
	private float slushAmount;
	private Material mat;
	private Color materialColor;
	private WaitForSeconds wait = new WaitForSeconds(0.2f);

    /// <summary>
    /// Reaches 1 at half of maxAlpha. For example, with maxAlpha 0.8 an amount of 0.2 gives 0.5 and
    /// 0.4 gives 1.
    /// </summary>
    public float SlushPercent { get { return Mathf.Clamp01(2 * slushAmount / maxAlpha); } }

	void Awake () {
		if (mat == null)
			mat = GetComponent<MeshRenderer>().material;
	}
	
	public void BeginFreeze() {
		isFreezing = true;
		// Starts from a transparent surface each time freezing begins.
		ResetSlush();
		StartCoroutine(IncreaseAlpha());
	}

	public void StopFreeze() {
		isFreezing = false;
	}
		
	public void ResetSlush() {
		if (mat == null)
			mat = GetComponent<MeshRenderer>().material;
		materialColor = mat.color;
		materialColor.a = 0;
		mat.color = materialColor;
		slushAmount = 0f;
	}

	IEnumerator IncreaseAlpha() {
		while(isFreezing) {
			// Ticks without an OnlineGameManager leave the amount unchanged.
			if(OnlineGameManager.Instance) {
				// A negative temperature adds ice and a positive one melts it. For example,
				// speedMultiplier 0.01 at temperature -10 adds 0.1 per tick.
				slushAmount = Mathf.Clamp(slushAmount + speedMultiplier * -OnlineGameManager.Instance.Temperature, 0f, maxAlpha);
				materialColor.a = slushAmount;
				mat.color = materialColor;
			}
			yield return wait;
		}
	}

	public void RemoveSlush(float amount) {
        slushAmount -= amount;
        // Once nothing is left, the amount is snapped to 0 and the surface is made fully
        // transparent again.
        if (SlushPercent <= 0)
        {
            slushAmount = 0;
            ResetSlush();
        }
        else
        {
            materialColor = mat.color;
            materialColor.a = slushAmount;
            mat.color = materialColor;
        }
    }
}
