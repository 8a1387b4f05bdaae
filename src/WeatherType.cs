/// <summary>
/// Five weather kinds in order, from Sunny (0) through HeavySnow (4).
/// </summary>
public enum WeatherType
{
	Sunny,
	HalfCloudy,
	Cloudy,
	Snowing,
	HeavySnow
}
