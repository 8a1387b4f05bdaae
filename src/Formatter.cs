/*
 * Turns game values into display strings. It formats weights, distances and temperatures in the
 * unit the player set in Configure, and also play time, money and dates.
 */
using UnityEngine;
using System;

public static class Formatter {

	private const float GRAM_TO_POUND_MULTIPLIER = 0.00220462f;
	private const float METERS_TO_FEET_MULTIPLIER = 3.28084f;

	/// <summary>
	/// Index 0 gives a 24-hour day.month time and index 1 a 12-hour month/day time with AM/PM.
	/// </summary>
	public static string[] timeFormats = new string[] { "HH:mm:ss d.M.yyy", "hh:mm:ss tt M/d/yyy" };

	/// <summary>
	/// Formats a fish weight in pounds with two decimal places, or in
	/// grams, switching to kilograms with three decimal places above 1 kg.
	/// </summary>
	/// <returns>The weight.</returns>
	/// <param name="weight">Weight in grams</param>
	public static string FishWeight(float weight) {
		// Zero or negative weights show as a dash instead of a number.
		if (weight <= 0) {
			return "-";
		}
		
		float multiplier = 1;
		string format = "g";
		int digits = 0;

		// The pound setting always wins. For example 1500 g gives 3.31 lb, and without pounds it
		// gives 1.500 kg; 800 g stays at 800 g.
		if (Configure.Instance.WeightInLBs) {
			multiplier = GRAM_TO_POUND_MULTIPLIER;
			format = "lb";
			digits = 2;
		} else if (weight > 1000f) {
			multiplier = 0.001f;
			format = "kg";
			digits = 3;
		}
		
		return string.Format("{0:F" + digits + "} {1}", weight * multiplier, format);
	}

	/// <summary>
	/// Format a fish weight, that is rounded to precision.
	/// If weight is < 50 g it is displayed in kilograms as 50 g.
	/// </summary>
	/// <returns>The weight.</returns>
	/// <param name="weight">Weight in grams</param>
	public static string FishWeightRounded(this float weight) {
		if (weight <= 0) {
			return "-";
		}

		float multiplier = 1;
		string format = "g";
		int digits = 0;

		// Metric always shows kilograms: 1234 g gives 1.2 kg, and anything up to 50 g is raised to
		// 50 g and shows as 0.05 kg.
		if (Configure.Instance.WeightInLBs) {
			multiplier = GRAM_TO_POUND_MULTIPLIER;
			format = "lb";
			digits = 1;
		} else {
			if (weight <= 50) {
				weight = 50f;
				digits = 2;
			} else {
				digits = 1;
			}
			multiplier = 0.001f;
			format = "kg";
		}

		return string.Format("{0:F" + digits + "} {1}", weight * multiplier, format);
	}

	/// <summary>
	/// Format time into hh:mm:ss
	/// </summary>
	/// <returns>The string</returns>
	/// <param name="timeInSeconds">Time in seconds</param>
	public static string PlayTime(int timeInSeconds) {
		// TimeSpan's default text is hh:mm:ss, with a day count in front past 24 hours; 90000
		// seconds gives 1.01:00:00.
		var timeSpan = TimeSpan.FromSeconds(timeInSeconds);

		return String.Format (timeSpan.ToString(), new object[0]);
	}

	/// <summary>
	/// Format distance
	/// </summary>
	/// <returns>Formatted distance string</returns>
	/// <param name="meters">Meters</param>
	public static string Distance(float meters) {

		float multiplier = 1f;
		string format = "m";
		int digits = 0;

		// Feet switch to miles above 15000 ft, so 5000 m gives 16404 ft and is shown as 3.11 mi.
		// Metric switches to kilometres above 10000 m, so 12345 m gives 12.35 km.
		if(Configure.Instance.DistanceInFeet) {
			multiplier = METERS_TO_FEET_MULTIPLIER;
			format = "ft";
			if( meters * multiplier > 15000) { // Miles at > 15 000 ft
				digits = 2;
				format = "mi";
				multiplier = 0.0006213712f;
			}
		}  else if( meters > 10000 ) {
			multiplier = 0.001f;
			format = "km";
			digits = 2;
		}

		return string.Format("{0:F" + digits + "} {1}", meters * multiplier, format);
	}

	/// <summary>
	/// Formats the temperature into metric or imperial.
	/// </summary>
	/// <returns>The temperature.</returns>
	/// <param name="celcius">Celcius.</param>
	public static string Temperature(float celcius) {
		if(!Configure.Instance.TemperatureInFahrenheit) {
			return string.Format("{0:F0} °C", celcius);
		} else {
			// Converts with F = 1.8·C + 32, so 20 °C gives 68 °F, rounded to a whole degree.
			return string.Format("{0:F0} °F", (1.8f * celcius) + 32);
		}
	}

	public static string Money(int money) {
		return money.ToString();
	}

	public static string DateTime(string dateTime, int timeFormatIndex = -1) {
		// An index outside the format table, including the default −1, falls back to the player's
		// configured format. The input is read with DateTime.Parse.
		if (timeFormatIndex < 0 || timeFormatIndex >= timeFormats.Length) {
			return System.DateTime.Parse(dateTime).ToString(timeFormats[Configure.Instance.TimeFormatIndex]);
		}

		return System.DateTime.Parse(dateTime).ToString(timeFormats[timeFormatIndex]);
	}
}
