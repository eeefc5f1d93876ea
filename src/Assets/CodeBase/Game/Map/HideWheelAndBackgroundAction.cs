/*
 * Closes the slice complete screen: the wheel shrinks to nothing, the themed background (when the
 * map has one) shrinks after a short delay, the banner hides and the theme selection dialog is
 * removed, and a timer ends the action.
 */
using UnityEngine;

/// <summary>
/// Slice complete sequence: the wheel and the themed background close, and the theme selection and the slice
/// complete banner leave the screen.
/// </summary>
public class HideWheelAndBackgroundAction : BaseAction
{
	private ProgressWheelControl mWheel;
	private ProgressPoint mMarker;

	public HideWheelAndBackgroundAction(ProgressWheelControl wheel, ProgressPoint markerData)
	{
		mWheel = wheel;
		mMarker = markerData;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		TweenSequence wheelSequence = Tween.CreateSequence("HideWheel", mWheel.gameObject, null, 0.0f);
		wheelSequence.AddClip(Tween.ScaleTo(Vector3.zero, 0.5f, EaseType.EaseInBack));
		wheelSequence.Play();

		SliceCompleteBackgroundEffect background = Game.Instance.CurrentMapManager.Background;
		if( background != null )
		{
			TweenSequence backgroundSequence = Tween.CreateSequence("HideBackground", background.gameObject, null, 0.25f);
			backgroundSequence.AddClip(Tween.ScaleTo(Vector3.zero, 0.75f, EaseType.EaseInQuad));
			backgroundSequence.Play();
		}

		Game.Instance.CurrentMapManager.ProgressSequence.SliceCompleteDialog.Hide();
		DialogManager.Instance.Remove("ThemeSelectionDialog");

		Logger.Log("Slice complete sequence closing for Pie: " + mMarker.Pie + " Slice: " + mMarker.Slice, 1, LogTag.Progress);

		// The background tween ends at 0.25 s delay + 0.75 s = 1.0 s and the wheel's at 0.5 s, so
		// ending after one second lets both finish first.
		Wait.For(1.0f, End);

		return true;
	}
}
