/*
 * Simulates competition weather as a plain class, not a component, so its owner must call Update
 * each frame. InitializeCompetition rolls starting values, and InitializeManagerWeather passes
 * them to a game manager. Four countdown timers then drift temperature, wind direction, wind
 * strength and sky. Each change sends all four values through OnlineGameManager.Instance. The
 * timers start at zero, so the first Update runs all four change methods.
 */
using UnityEngine;

public class WeatherController {

    short startTemp;
    WeatherType sky;
    short temperature;
    short windSpeed;
    short windRotation;

    //Timer for changing temperature
    public float tempTimer;

    //Timer for changing wind direction
    public float windDirTimer;

    //Timer for changing wind str
    public float windStrTimer;

    //Timer for changing sky
    public float skyTimer;

    /// <summary>
    /// Any other season leaves startTemp at its current value. Wind speed is 1–7 and rotation
    /// 0–359, since the int form excludes the upper bound. The sky is any value from Sunny to
    /// HeavySnow inclusive.
    /// </summary>
    public void InitializeCompetition(Season season) {
        switch(season) {
            case Season.Autumn:
                startTemp = (short) Random.Range(-1, -6);
                break;
            case Season.Spring:
                startTemp = (short) Random.Range(-5, -15);
                break;
            case Season.Winter:
                startTemp = (short) Random.Range(-15, -25);
                break;

            default:
                break;
        }

        windSpeed = (short) Random.Range(1, 8);
        windRotation = (short) Random.Range(0, 360);

        temperature = startTemp;
        sky = (WeatherType)Random.Range( (int)WeatherType.Sunny, (int)WeatherType.HeavySnow + 1);
    }

    public void InitializeManagerWeather(OnlineGameManager gameManager) {
        gameManager.SetWeather(sky, temperature, windSpeed, windRotation);
    }

    /// <summary>
    /// Each change method resets its own timer, so the timers fire independently at random
    /// intervals.
    /// </summary>
    public void Update() {
        tempTimer -= Time.deltaTime;
        windDirTimer -= Time.deltaTime;
        windStrTimer -= Time.deltaTime;
        skyTimer -= Time.deltaTime;

        if(tempTimer <= 0)
            ChangeTemp();

        if(windDirTimer <= 0)
            ChangeWindDir();

        if(windStrTimer <= 0)
            ChangeWindStr();

        if(skyTimer <= 0)
            ChangeSky();
    }

    private void ChangeTemp() {
        tempTimer = Random.Range(45f, 300f);
        // The offset is −1, 0 or +1. Zero skips the update and the network call, but the timer is
        // already reset.
        short offset = (short)Random.Range(-1, 2);

        if(offset == 0)
            return;

        // The result stays within −35 to −3. For example, −3 plus 1 gives −2, which is clamped
        // back to −3.
        temperature = (short) Mathf.Clamp(temperature += offset, -35, -3);

        OnlineGameManager.Instance.CallCmd_RefreshWeather(sky, temperature, windSpeed, windRotation);
    }

    private void ChangeWindDir() {
        windDirTimer = Random.Range(20f, 60f);
        // Drifts by up to 5 degrees each step and is not wrapped, so it can move outside 0–359. It
        // is always sent.
        windRotation += (short)Random.Range(-5, 6);
        OnlineGameManager.Instance.CallCmd_RefreshWeather(sky, temperature, windSpeed, windRotation);
    }

    private void ChangeWindStr() {
        windStrTimer = Random.Range(60f, 500f);
        short offset = (short)Random.Range(-1, 2);

        if(offset == 0)
            return;

        // Kept within 0 to 16.
        windSpeed = (short)Mathf.Clamp(windSpeed += offset, 0, 16);

        OnlineGameManager.Instance.CallCmd_RefreshWeather(sky, temperature, windSpeed, windRotation);
    }

    private void ChangeSky() {
        skyTimer = Random.Range(180f, 600f);
        int s = (int)sky;
        short offset = (short)Random.Range(-1, 2);
        // The sky moves at most one step to a neighbouring type and is clamped at both ends. For
        // example, Sunny with −1 stays Sunny, and the value is sent even when it did not change.
        s = Mathf.Clamp(s + offset, (int)WeatherType.Sunny, (int)WeatherType.HeavySnow);
        sky = (WeatherType)s;

        OnlineGameManager.Instance.CallCmd_RefreshWeather(sky, temperature, windSpeed, windRotation);
    }
}
