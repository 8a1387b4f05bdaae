/// <summary>
/// Three seasons, Autumn (0), Winter (1) and Spring (2), with no summer member.
/// </summary>
public enum Season
{
	Autumn,
	Winter,
	Spring
}
