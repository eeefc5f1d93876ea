using System;
using UnityEngine;

/// <summary>
/// GameObject extensions that animate a property with an AnimateProperty component: the component is added to the
/// object, runs from the current value (or from) to the target after the delay, calls onComplete and removes itself.
/// </summary>
public static class AnimateExtensions
{
	/// <summary>
	/// Animates the alpha of the object's CanvasGroup.
	/// </summary>
	public static void AnimateAlphaTo(this GameObject obj, float alpha, float duration, EaseMode mode, EaseFunctionType function, float? from = null, float delay = 0f, Action onComplete = null)
	{
		AnimateAlpha animator = obj.AddComponent<AnimateAlpha>();
		animator.start = from.HasValue ? from.Value : obj.GetComponent<CanvasGroup>().alpha;
		animator.end = alpha;
		Setup(animator, duration, mode, function, delay, onComplete);
	}

	/// <summary>
	/// Animates the local euler angles of the object.
	/// </summary>
	public static void AnimateRotationTo(this GameObject obj, Vector3 rotation, float duration, EaseMode mode, EaseFunctionType function, Vector3? from = null, float delay = 0f, Action onComplete = null)
	{
		AnimateRotation animator = obj.AddComponent<AnimateRotation>();
		animator.start = from.HasValue ? from.Value : obj.transform.localEulerAngles;
		animator.end = rotation;
		Setup(animator, duration, mode, function, delay, onComplete);
	}

	/// <summary>
	/// Animates the anchored position of the UI object.
	/// </summary>
	public static void AnimateUIPositionTo(this GameObject obj, Vector2 position, float duration, EaseMode mode, EaseFunctionType function, Vector2? from = null, float delay = 0f, Action onComplete = null)
	{
		AnimateUIPosition animator = obj.AddComponent<AnimateUIPosition>();
		animator.start = from.HasValue ? from.Value : obj.GetComponent<RectTransform>().anchoredPosition;
		animator.end = position;
		Setup(animator, duration, mode, function, delay, onComplete);
	}

	private static void Setup<T>(AnimateProperty<T> animator, float duration, EaseMode mode, EaseFunctionType function, float delay, Action onComplete)
	{
		animator.Duration = duration;
		animator.Mode = mode;
		animator.Function = function;
		animator.Delay = delay;
		animator.OnComplete = onComplete;
	}
}
