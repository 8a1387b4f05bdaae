/// <summary>
/// Four times of day in order, from Morning (0) to Night (3).
/// </summary>
public enum TimeOfDay
{
	Morning,
	Noon,
	Evening,
	Night
}
