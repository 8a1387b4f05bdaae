/*
 * Points an arrow along the wind direction relative to a compass and shows the wind speed. Both
 * values come from OnlineGameManager events, seeded in Start when an instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindIndicator : MonoBehaviour
{
    //Pointer
    public Image pointer;
		//Compass
		public Compass compass;
		//Wind speed
		public Text windSpeed;
		/// <summary>
		/// Angle in degrees, stored here and applied every frame in Update.
		/// </summary>
		private float currentWindRotation;
		private int wind;

    //Uses the Wind Rotation to spin the pointer
    private void OnEnable()
    {
        OnlineGameManager.onWindDirChange += SetWindDir;
			OnlineGameManager.onWindStrChange += SetWindStr;
    }
    void OnDisable()
    {
        OnlineGameManager.onWindDirChange -= SetWindDir;
			OnlineGameManager.onWindStrChange -= SetWindStr;
    }

	void Start()
	{
		if (OnlineGameManager.Instance)
		{
			SetWindDir(OnlineGameManager.Instance.WindRotation);
			SetWindStr(OnlineGameManager.Instance.WindSpeed);
		}
	}

	private void SetWindDir(short rotation)
	{
		currentWindRotation = rotation;
	}

		private void SetWindStr(short str)
		{
			if (!Configure.Instance.DistanceInFeet)
			{
				// Metric speed is shown as whole metres per second.
				windSpeed.text = string.Format ("{0:F0} m/s", str);
			}
			else
			{
				// In feet mode the value goes through Formatter.Distance before "/s" is appended.
				windSpeed.text = string.Format ("{0:F0}/s", Formatter.Distance(str));
			}
		}

		private void Update()
		{
			if (compass != null)
			{
				// Takes the compass needle's rotation first, so the wind angle below is added on
				// top of the needle's heading.
				pointer.transform.localRotation = compass.needle.rotation;
			}
			else
			{
				pointer.transform.localRotation = Quaternion.identity;
			}
			// Turns about local Z by the wind angle; with no compass this gives the wind angle
			// alone.
			pointer.transform.Rotate (0, 0, currentWindRotation, Space.Self);
		}
}
