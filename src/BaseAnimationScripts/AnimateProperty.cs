using System;
using UnityEngine;

/// <summary>
/// The base of the components that animate one property of their object (AnimateAlpha, AnimateRotation,
/// AnimateUIPosition): from start to end over Duration after Delay, on the curve of Mode and Function. When done it
/// calls OnComplete and removes itself.
/// </summary>
public abstract class AnimateProperty<T> : MonoBehaviour
{
	public T start;
	public T end;
	public float Duration;
	public float Delay;
	public EaseMode Mode = EaseMode.Out;
	public EaseFunctionType Function = EaseFunctionType.Exponential;
	public Action OnComplete;

	private float mTime = 0f;

	void Update()
	{
		mTime += Time.deltaTime;
		if (mTime < Delay)
		{
			return;
		}

		float t = Duration > 0f ? Mathf.Clamp01((mTime - Delay) / Duration) : 1f;
		HandleValue(InterpolateValue(start, end, t));

		if (t >= 1f)
		{
			Destroy(this);
			if (OnComplete != null)
			{
				OnComplete();
			}
		}
	}

	/// <summary>
	/// Sets the property to a value.
	/// </summary>
	protected abstract void HandleValue(T newValue);

	/// <summary>
	/// The value at t (0 to 1) of the way from start to end.
	/// </summary>
	protected abstract T InterpolateValue(T start, T end, float t);

	/// <summary>
	/// The eased value at t (0 to 1) of the way from start to end.
	/// </summary>
	protected float Interpolate(float start, float end, float t)
	{
		return start + (end - start) * Curve(t);
	}

	private float Curve(float t)
	{
		if (t <= 0f)
		{
			return 0f;
		}
		if (t >= 1f)
		{
			return 1f;
		}

		if (Mode == EaseMode.Out)
		{
			return 1f - CurveIn(1f - t);
		}

		if (t < 0.5f)
		{
			return CurveIn(t * 2f) * 0.5f;
		}
		return 1f - CurveIn(2f - t * 2f) * 0.5f;
	}

	private float CurveIn(float t)
	{
		if (Function == EaseFunctionType.Quintic)
		{
			return t * t * t * t * t;
		}
		return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
	}
}
