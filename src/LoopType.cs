/// <summary>
/// Two repeat modes, loop or pingPong; the default value 0 is loop.
/// </summary>
public enum LoopType
{
	loop,
	pingPong
}
