using UnityEngine;

/// <summary>
/// Animates the anchored position of its UI object.
/// </summary>
public class AnimateUIPosition : AnimateProperty<Vector2>
{
	protected override void HandleValue(Vector2 newValue)
	{
		GetComponent<RectTransform>().anchoredPosition = newValue;
	}

	protected override Vector2 InterpolateValue(Vector2 start, Vector2 end, float t)
	{
		return new Vector2(Interpolate(start.x, end.x, t), Interpolate(start.y, end.y, t));
	}
}
