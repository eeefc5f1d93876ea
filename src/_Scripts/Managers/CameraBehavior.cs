/// <summary>
/// A behaviour attached to a camera, of a kind and with a priority among the camera's behaviours.
/// </summary>
public class CameraBehavior
{
	private CBType mType;		// The kind of behaviour.
	private int mPriority;		// Its priority among the camera's behaviours.

	/// <summary>
	/// Makes a behaviour.
	/// </summary>
	public CameraBehavior(CBType type, int priority)
	{
		mType = type;
		mPriority = priority;
	}
}
