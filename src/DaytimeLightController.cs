/*
 * Sets the scene lighting to match the current competition's time of day. In non-free competitions
 * that start in the morning or at noon, it also starts a gradual light and atmosphere change
 * spread over the time left. Start first enables one fixed light through RefreshDaytimeLights,
 * then hands the light sequence and matching sky values to LightTransition. Night uses its own
 * light, ambient and fog colors and a night skybox, set in SetupNightLights.
 */
using UnityEngine;


public class DaytimeLightController : MonoBehaviour
{

	public Light lightMorning;

	public Light lightDay;

	public Light lightEvening;

	public Light lightNight;

	public float skyColorMorningValue;

	public float skyColorDayValue;

	public float skyColorEveningValue;

	private int lightShowing;

	public Light[] transitionLights;

	public float transitionTime;

	public Material nightSky;




    void Start()
	{
		this.RefreshDaytimeLights();
		if (Game.CurrentCompetition.competitionType != CompetitionType.Free)
		{
			if (Game.CurrentCompetition.timeOfDay == TimeOfDay.Morning)
			{
				// Morning runs through three lights and three sky values with half the time left
				// as the duration, so a timeLeft of 600 passes 300.
				LightTransition.SimpleLerp(new Light[]
				{
					this.lightMorning,
					this.lightDay,
					this.lightEvening
				}, Game.CurrentCompetition.timeLeft * 0.5f);
				LightTransition.LerpAtmosphere(new float[]
				{
					this.skyColorMorningValue,
					this.skyColorDayValue,
					this.skyColorEveningValue
				}, Game.CurrentCompetition.timeLeft * 0.5f);
			}
			else if (Game.CurrentCompetition.timeOfDay == TimeOfDay.Noon)
			{
				// Noon goes only from the day light to the evening light, using the full time
				// left; evening and night start no transition.
				LightTransition.SimpleLerp(new Light[]
				{
					this.lightDay,
					this.lightEvening
				}, Game.CurrentCompetition.timeLeft);
				LightTransition.LerpAtmosphere(this.skyColorDayValue, this.skyColorEveningValue, Game.CurrentCompetition.timeLeft);
			}
		}
	}

	/// <summary>
	/// Turns the three daytime lights off, lerps from one light to the other and steps lightShowing
	/// through 0, 1, 2 and back to 0. Any other counter value lerps nothing and leaves the counter
	/// as it is.
	/// </summary>
	private void TransitionLights(float time, Light from, Light to)
	{
		this.lightMorning.enabled = false;
		this.lightDay.enabled = false;
		this.lightEvening.enabled = false;
		int showing = this.lightShowing;
		if (showing != 0)
		{
			if (showing != 1)
			{
				if (showing == 2)
				{
					LightTransition.SimpleLerp(from, to, time);
					this.lightShowing = 0;
				}
			}
			else
			{
				LightTransition.SimpleLerp(from, to, time);
				this.lightShowing = 2;
			}
		}
		else
		{
			LightTransition.SimpleLerp(from, to, time);
			this.lightShowing = 1;
		}
	}

	public void RefreshDaytimeLights()
	{
		// All four lights go off first, so a known time of day ends with exactly one light on; an
		// unknown value logs an error and leaves every light off.
		this.lightMorning.enabled = false;
		this.lightDay.enabled = false;
		this.lightEvening.enabled = false;
		this.lightNight.enabled = false;
		switch (Game.CurrentCompetition.timeOfDay)
		{
		case TimeOfDay.Morning:
			this.lightMorning.enabled = true;
			break;
		case TimeOfDay.Noon:
			this.lightDay.enabled = true;
			break;
		case TimeOfDay.Evening:
			this.lightEvening.enabled = true;
			break;
		case TimeOfDay.Night:
			this.SetupNightLights();
			break;
		default:
			Debug.LogError("Invalid Time of day:" + Game.CurrentCompetition.timeOfDay);
			break;
		}
	}

	private void SetupNightLights()
	{
		RenderSettings.ambientSkyColor = Extensions.HexToColor("#434a4c");
		RenderSettings.ambientEquatorColor = Extensions.HexToColor("#2f5f79");
		RenderSettings.ambientGroundColor = Extensions.HexToColor("#0c252c");
		RenderSettings.fogColor = Extensions.HexToColor("#000000");
		RenderSettings.skybox = this.nightSky;
		this.lightNight.enabled = true;
	}
}
