/*
 * Fades a CanvasGroup: each animated float, 0 to 1 by default, is written to its alpha, and
 * interpolation is left to the inherited Interpolate helper.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class AnimateAlpha : AnimateProperty<float>  {


    public AnimateAlpha()
    {
        start = 0;
        end = 1;
    }

	private CanvasGroup canvasGroup;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}	

	protected override void HandleValue(float newValue)
	{
		canvasGroup.alpha = newValue;
	}

	protected override float InterpolateValue(float start, float end, float t)
	{
		return Interpolate(start, end, t);
	}
} 
