/// <summary>
/// Which end of an AnimateProperty curve eases: the end, or both.
/// </summary>
public enum EaseMode
{
	Out,
	InOut
}
