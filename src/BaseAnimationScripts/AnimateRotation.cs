using UnityEngine;

/// <summary>
/// Animates the local euler angles of its object.
/// </summary>
public class AnimateRotation : AnimateProperty<Vector3>
{
	protected override void HandleValue(Vector3 newValue)
	{
		transform.localEulerAngles = newValue;
	}

	protected override Vector3 InterpolateValue(Vector3 start, Vector3 end, float t)
	{
		return new Vector3(Interpolate(start.x, end.x, t), Interpolate(start.y, end.y, t), Interpolate(start.z, end.z, t));
	}
}
