using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The generic popup ("GenericDialog", and "GenericProcessingDialog" that shows its own text while something is under
/// way): a message on a panel that slides up over a darkened screen. Its button closes it and runs the close action.
/// </summary>
public class GenericDialogController : DialogController
{
	private const float kOffscreenShift = 1000f;

	public GameObject Darken;
	public GameObject Content;
	public Text MessageText;

	private Action mOnClose;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		MoveBy(Content, new Vector3(0, -kOffscreenShift, 0));
		Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		SlideUp(Content, kOffscreenShift, 0.5f, Entered, 0.0f, EaseType.EaseOutQuart);
		Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		SlideDown(Content, kOffscreenShift, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
	}

	/// <summary>
	/// Sets the message, and the action to run once the dialog is closed.
	/// </summary>
	public void SetData(string message, Action onClose = null)
	{
		MessageText.text = message;
		mOnClose = onClose;
	}

	/// <summary>
	/// The button: closes the dialog, then runs the close action.
	/// </summary>
	public void Close()
	{
		DialogManager.Instance.Remove(Name, mOnClose);
	}
}
