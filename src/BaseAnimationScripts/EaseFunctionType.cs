/// <summary>
/// The shape of an AnimateProperty curve.
/// </summary>
public enum EaseFunctionType
{
	Exponential,
	Quintic
}
