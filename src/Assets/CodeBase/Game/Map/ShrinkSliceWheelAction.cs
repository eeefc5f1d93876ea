using UnityEngine;

/// <summary>
/// Slice complete sequence: once the slice sits in the pie, the wheel shrinks up out of the way of the envelopes.
/// </summary>
public class ShrinkSliceWheelAction : BaseAction
{
	private ProgressWheelControl mWheel;

	public ShrinkSliceWheelAction(ProgressWheelControl wheel)
	{
		mWheel = wheel;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
		float camSize = CameraManager.Instance.OrthographicViewSize;

		TweenSequence scaleSequence = Tween.CreateSequence("ShrinkWheel", mWheel.gameObject, End, 0.0f);
		scaleSequence.AddClip(Tween.ScaleTo(Vector3.one * 0.15f, 0.75f, EaseType.EaseInOutQuad));
		scaleSequence.Play();

		TweenSequence moveSequence = Tween.CreateSequence("RaiseWheel", mWheel.gameObject, null, 0.0f);
		moveSequence.AddClip(Tween.MoveTo(new Vector3(cameraPos.x, cameraPos.y + camSize * 0.6f, 10f), 0.75f, EaseType.EaseInOutQuad));
		moveSequence.Play();

		return true;
	}
}
