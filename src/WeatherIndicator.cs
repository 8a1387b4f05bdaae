/*
 * Shows the current temperature and sky icon from OnlineGameManager. Start applies the current
 * values if a manager exists. OnEnable and OnDisable add and remove the change handlers, so
 * updates arrive only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class WeatherIndicator : NetworkBehaviour {

	public Text temperatureLabel = null;
	public Image weatherIcon = null;
	
	public Sprite spriteSunny = null;
	public Sprite spriteCloudy = null;
	public Sprite spriteHalfCloudy = null;
	public Sprite spriteSnowing = null;
	private static int startTemp = 0;

	private void Start () {
		if (!OnlineGameManager.Instance) {
			return;
		}
		this.SetSky((short)OnlineGameManager.Instance.Sky);
		this.SetTemp(OnlineGameManager.Instance.Temperature);
	}
	
	public void OnEnable() {
		OnlineGameManager.onSkyChange += SetSky;
		OnlineGameManager.onTemperatureChange += SetTemp;
	}
	
	private void OnDisable() {
		OnlineGameManager.onSkyChange -= SetSky;
		OnlineGameManager.onTemperatureChange -= SetTemp;
	}
	
	private void SetTemp(short temp) {
		// -999 is skipped, leaving the last temperature shown.
		if (temp != -999) {
			this.temperatureLabel.text = Formatter.Temperature(temp);
		}
	}
	
	private void SetSky(short weather) {
		
		// In VR, or when no icon is assigned, the sky is not shown at all.
		if (Configure.Instance.VR || !weatherIcon) {
			return;
		}
		switch ((WeatherType)weather) {
		case WeatherType.Sunny:
			this.weatherIcon.sprite = spriteSunny;
			break;
		case WeatherType.HalfCloudy:
			this.weatherIcon.sprite = spriteHalfCloudy;
			break;
		case WeatherType.Cloudy:
			this.weatherIcon.sprite = spriteCloudy;
			break;
		case WeatherType.Snowing:
		// Heavy snow uses the same sprite as ordinary snow. Any other weather value leaves the
		// sprite unchanged.
		case WeatherType.HeavySnow:
			this.weatherIcon.sprite = spriteSnowing;
			break;
		}
	}
}
