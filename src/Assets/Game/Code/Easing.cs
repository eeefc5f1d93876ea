/*
 * Turns an ease type into a curve function and holds the curves themselves. Every curve maps a
 * fraction of the way (value, 0 to 1) onto the range from start to end, and none of them clamps
 * value. Tween's Apply looks a curve up through EaseFunction and calls it with 0 and 1, so that
 * the result is an eased progress that it scales itself.
 */
using UnityEngine;

/// <summary>
/// Robert Penner's easing equations, one per EaseType.
/// </summary>
public class Easing
{
	/// <summary>
	/// An easing curve: the value between start and end at value (0 to 1) of the way.
	/// </summary>
	public delegate float Function(float start, float end, float value);

	/// <summary>
	/// The overshoot of the back curves. EaseInBack at value 0.5 gives 0.25 * (2.70158 * 0.5 -
	/// 1.70158), which is about -0.088, a dip below start.
	/// </summary>
	private const float kBack = 1.70158f;

	/// <summary>
	/// The easing function of an ease type.
	/// </summary>
	public static Function EaseFunction(EaseType type)
	{
		switch (type)
		{
		case EaseType.EaseInQuad:		return EaseInQuad;
		case EaseType.EaseOutQuad:		return EaseOutQuad;
		case EaseType.EaseInOutQuad:	return EaseInOutQuad;
		case EaseType.EaseInCubic:		return EaseInCubic;
		case EaseType.EaseOutCubic:		return EaseOutCubic;
		case EaseType.EaseInOutCubic:	return EaseInOutCubic;
		case EaseType.EaseInQuart:		return EaseInQuart;
		case EaseType.EaseOutQuart:		return EaseOutQuart;
		case EaseType.EaseInOutQuart:	return EaseInOutQuart;
		case EaseType.EaseInQuint:		return EaseInQuint;
		case EaseType.EaseOutQuint:		return EaseOutQuint;
		case EaseType.EaseInOutQuint:	return EaseInOutQuint;
		case EaseType.EaseInSine:		return EaseInSine;
		case EaseType.EaseOutSine:		return EaseOutSine;
		case EaseType.EaseInOutSine:	return EaseInOutSine;
		case EaseType.EaseOutExpo:		return EaseOutExpo;
		case EaseType.EaseOutElastic:	return EaseOutElastic;
		case EaseType.EaseInBack:		return EaseInBack;
		case EaseType.EaseOutBack:		return EaseOutBack;
		case EaseType.EaseOutBounce:	return EaseOutBounce;
		// Linear is returned for EaseType.Linear and for any type not listed above.
		default:						return Linear;
		}
	}

	public static float Linear(float start, float end, float value)
	{
		// Values outside 0 to 1 extrapolate. For example, start 10, end 20 and value 0.25 give
		// 12.5.
		return start + (end - start) * value;
	}

	public static float EaseInQuad(float start, float end, float value)
	{
		return (end - start) * value * value + start;
	}

	public static float EaseOutQuad(float start, float end, float value)
	{
		// At value 0.5 this gives -1 * 0.5 * -1.5, which is 0.75 of the change.
		return -(end - start) * value * (value - 2f) + start;
	}

	public static float EaseInOutQuad(float start, float end, float value)
	{
		float change = end - start;
		// Doubling value lets each half of the curve run its own 0 to 1. The first half eases in
		// over half the change, and the second half is shifted down by one.
		value *= 2f;
		if (value < 1f)
		{
			return change * 0.5f * value * value + start;
		}
		value--;
		// At value 0.5 the doubled value is 1, so this branch runs with value 0 and gives -0.5 *
		// -1, which is the exact midpoint.
		return -change * 0.5f * (value * (value - 2f) - 1f) + start;
	}

	public static float EaseInCubic(float start, float end, float value)
	{
		return (end - start) * value * value * value + start;
	}

	public static float EaseOutCubic(float start, float end, float value)
	{
		// Shifting value to run from -1 to 0 makes value cubed plus one climb from 0 to 1, with
		// the ease at the end.
		value--;
		return (end - start) * (value * value * value + 1f) + start;
	}

	public static float EaseInOutCubic(float start, float end, float value)
	{
		float change = end - start;
		value *= 2f;
		if (value < 1f)
		{
			return change * 0.5f * value * value * value + start;
		}
		// Subtracting 2 moves the second half onto -1 to 0, so that the cube plus 2 rises from 1
		// to 2 of the half-change.
		value -= 2f;
		return change * 0.5f * (value * value * value + 2f) + start;
	}

	public static float EaseInQuart(float start, float end, float value)
	{
		return (end - start) * value * value * value * value + start;
	}

	public static float EaseOutQuart(float start, float end, float value)
	{
		value--;
		return -(end - start) * (value * value * value * value - 1f) + start;
	}

	public static float EaseInOutQuart(float start, float end, float value)
	{
		float change = end - start;
		value *= 2f;
		if (value < 1f)
		{
			return change * 0.5f * value * value * value * value + start;
		}
		value -= 2f;
		return -change * 0.5f * (value * value * value * value - 2f) + start;
	}

	public static float EaseInQuint(float start, float end, float value)
	{
		return (end - start) * value * value * value * value * value + start;
	}

	public static float EaseOutQuint(float start, float end, float value)
	{
		value--;
		return (end - start) * (value * value * value * value * value + 1f) + start;
	}

	public static float EaseInOutQuint(float start, float end, float value)
	{
		float change = end - start;
		value *= 2f;
		if (value < 1f)
		{
			return change * 0.5f * value * value * value * value * value + start;
		}
		value -= 2f;
		return change * 0.5f * (value * value * value * value * value + 2f) + start;
	}

	public static float EaseInSine(float start, float end, float value)
	{
		float change = end - start;
		// At 0 the cosine is 1, which gives start. At 1 the cosine is 0, which gives the full
		// change.
		return -change * Mathf.Cos(value * (Mathf.PI * 0.5f)) + change + start;
	}

	public static float EaseOutSine(float start, float end, float value)
	{
		return (end - start) * Mathf.Sin(value * (Mathf.PI * 0.5f)) + start;
	}

	public static float EaseInOutSine(float start, float end, float value)
	{
		return -(end - start) * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
	}

	public static float EaseOutExpo(float start, float end, float value)
	{
		// The power term alone ends 1/1024 short of end at value 1, so 1 and beyond return end
		// exactly.
		if (value >= 1f)
		{
			return end;
		}
		return (end - start) * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
	}

	public static float EaseOutElastic(float start, float end, float value)
	{
		// Both ends are pinned because the decaying sine is not zero at value 1.
		if (value <= 0f)
		{
			return start;
		}
		if (value >= 1f)
		{
			return end;
		}
		float change = end - start;
		float period = 0.3f;
		// A quarter-period shift makes the sine -1 at value 0. The product there is then -change,
		// and adding change gives start.
		float shift = period / 4f;
		return change * Mathf.Pow(2f, -10f * value) * Mathf.Sin((value - shift) * (2f * Mathf.PI) / period) + change + start;
	}

	public static float EaseInBack(float start, float end, float value)
	{
		return (end - start) * value * value * ((kBack + 1f) * value - kBack) + start;
	}

	public static float EaseOutBack(float start, float end, float value)
	{
		value--;
		return (end - start) * (value * value * ((kBack + 1f) * value + kBack) + 1f) + start;
	}

	public static float EaseOutBounce(float start, float end, float value)
	{
		float change = end - start;
		// Four parabolas meet at 1/2.75, 2/2.75 and 2.5/2.75. The first one reaches end at its
		// breakpoint.
		if (value < (1f / 2.75f))
		{
			return change * (7.5625f * value * value) + start;
		}
		else if (value < (2f / 2.75f))
		{
			value -= (1.5f / 2.75f);
			return change * (7.5625f * value * value + 0.75f) + start;
		}
		else if (value < (2.5f / 2.75f))
		{
			value -= (2.25f / 2.75f);
			return change * (7.5625f * value * value + 0.9375f) + start;
		}
		// At value 1 the shifted value is 0.125/2.75. Its square times 7.5625 is 0.015625, and
		// adding 0.984375 gives exactly end.
		value -= (2.625f / 2.75f);
		return change * (7.5625f * value * value + 0.984375f) + start;
	}
}
