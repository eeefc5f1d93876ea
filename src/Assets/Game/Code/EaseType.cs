/// <summary>
/// The easing curves (Robert Penner's equations) that tweens, slides and fades run on.
/// </summary>
public enum EaseType
{
	Linear,
	EaseInQuad,
	EaseOutQuad,
	EaseInOutQuad,
	EaseInCubic,
	EaseOutCubic,
	EaseInOutCubic,
	EaseInQuart,
	EaseOutQuart,
	EaseInOutQuart,
	EaseInQuint,
	EaseOutQuint,
	EaseInOutQuint,
	EaseInSine,
	EaseOutSine,
	EaseInOutSine,
	EaseOutExpo,
	EaseOutElastic,
	EaseInBack,
	EaseOutBack,
	EaseOutBounce
}
