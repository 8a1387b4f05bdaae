/// <summary>
/// Three walk modes, Once, Loop and PingPong; the default value 0 is Once.
/// </summary>
public enum SplineWalkerMode
{
	Once,
	Loop,
	PingPong
}
