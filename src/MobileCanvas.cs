using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes the canvas reference resolution when on mobile
/// </summary>
public class MobileCanvas : MonoBehaviour
{
    /// <summary>
    /// For HUD, you want to disable some; like pairn meter
    /// </summary>
    [SerializeField]
	private GameObject [] disableOnMobile;

    /// <summary>
    /// Centers HUD
    /// </summary>
    [SerializeField]
	private GameObject[] moveOnMobile;
	public Vector2 mobileOffset;

	[SerializeField]
	private GameObject[] moveOnMobile2;
	public Vector2 mobileOffset2;


    public Vector2 mobileDimensions = new Vector2(1280, 720);

    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        CanvasScaler scaler = GetComponent<CanvasScaler>();
        if (scaler == null)
            return;

        scaler.referenceResolution = mobileDimensions;

        if (disableOnMobile != null && disableOnMobile.Length > 0)
        {
            for (int i = 0; i < disableOnMobile.Length; i++)
            {
                disableOnMobile[i].SetActive(false);
            }
        }

        if (moveOnMobile != null && moveOnMobile.Length > 0)
        {
            if (mobileOffset != Vector2.zero)
            {
                for (int i = 0; i < moveOnMobile.Length; i++)
                {
                    moveOnMobile[i].GetComponent<RectTransform>().anchoredPosition += mobileOffset;
                }
            }
        }

		if (moveOnMobile2 != null && moveOnMobile2.Length > 0)
		{
			if (mobileOffset2 != Vector2.zero)
			{
				for (int i = 0; i < moveOnMobile2.Length; i++)
				{
					moveOnMobile2[i].GetComponent<RectTransform>().anchoredPosition += mobileOffset2;
				}
			}
		}
    }
}
