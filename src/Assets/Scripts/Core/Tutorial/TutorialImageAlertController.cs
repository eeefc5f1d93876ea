using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorial alert with an animated picture: a message panel at the bottom, middle or top of the screen, an image
/// module (a TutorialImageModuleController, e.g. a TIA_ animation) that plays while the alert is up, and an optional
/// button. Its arguments (from TutorialImageAlertAction): position; message; image module; button text (optional).
/// </summary>
public class TutorialImageAlertController : DialogController
{
	public GameObject MessageText;
	public GameObject ButtonText;
	public GameObject Content;
	public GameObject Panel;
	public GameObject ImageContainer;

	private Image mPanel;
	private Graphic[] mAlertGraphics;
	private TutorialImageModuleController mModule;
	private string mPosition = "middle";
	private float mOffset;

	public bool ButtonTrue { get; set; }

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		mPanel = Panel.GetComponent<Image>();
		mPanel.material = new Material(Resources.Load<Material>("Game/Materials/TutorialGradient"));
		mAlertGraphics = Panel.GetComponentsInChildren<Graphic>();

		FadeIn(mPosition == "middle" ? 0f : 1f);

		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();

		switch (mPosition)
		{
		case "bottom":
			MoveBy(Content, new Vector3(0, -mOffset));
			SlideUp(Content, mOffset, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);
			break;
		case "top":
			MoveBy(Content, new Vector3(0, mOffset));
			SlideDown(Content, mOffset, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);
			break;
		default:
			FadeIn(0);
			Tween.CreateSequence("TutFade", gameObject, Entered, 0.2f)
				.AddClip(Tween.OnUpdate(FadeIn, 0.25f, EaseType.Linear))
				.Play();
			break;
		}
	}

	/// <summary>
	/// Once in, the picture starts playing.
	/// </summary>
	public override void Entered()
	{
		base.Entered();

		if (mModule != null)
		{
			mModule.Play();
		}
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		if (mModule != null)
		{
			mModule.Stop();
		}

		Tween.CreateSequence("TutFade", gameObject, Exited, 0)
			.AddClip(Tween.OnUpdate(FadeOut, 0.25f, EaseType.Linear, 0))
			.Play();
	}

	/// <summary>
	/// Sets the alert up from the action's arguments: position, message, image module and (optional) button text.
	/// </summary>
	public void SetUp(string[] indexStrings)
	{
		mPosition = indexStrings[0];
		MessageText.GetComponent<Text>().text = indexStrings[1];

		mModule = (TutorialImageModuleController)DialogManager.Instance.AddModule(indexStrings[2], this, ImageContainer);

		if (indexStrings.Length == 4)
		{
			ButtonTrue = true;
			ButtonText.GetComponent<Text>().text = indexStrings[3];
		}
		else
		{
			ButtonTrue = false;
		}

		RectTransform rt = Panel.GetComponent<RectTransform>();
		float imageHeight = mModule != null ? mModule.Height : 0f;
		float contentHeight = 100 + imageHeight + MessageText.GetComponent<Text>().preferredHeight;
		float buttonPy = ButtonTrue ? 105f : 0f;
		float totalHeight = buttonPy + contentHeight;

		mOffset = UnityEngine.Screen.height * 0.25f + totalHeight;

		switch (mPosition)
		{
		case "bottom":
			rt.anchorMin = new Vector2(rt.anchorMin.x, 0.03f);
			rt.anchorMax = new Vector2(rt.anchorMax.x, 0.03f);
			rt.offsetMin = new Vector2(-270, 0);
			rt.offsetMax = new Vector2(270, totalHeight);
			break;
		case "middle":
			rt.anchorMin = new Vector2(rt.anchorMin.x, 0.5f);
			rt.anchorMax = new Vector2(rt.anchorMax.x, 0.5f);
			rt.offsetMin = new Vector2(-270, -(totalHeight / 2));
			rt.offsetMax = new Vector2(270, totalHeight / 2);
			break;
		case "top":
			rt.anchorMin = new Vector2(rt.anchorMin.x, 0.85f);
			rt.anchorMax = new Vector2(rt.anchorMax.x, 0.85f);
			rt.offsetMin = new Vector2(-270f, -totalHeight);
			rt.offsetMax = new Vector2(270f, 0f);
			break;
		}
	}

	private void FadeIn(float f)
	{
		for (int i = 0; i < mAlertGraphics.Length; i++)
		{
			Color col = mAlertGraphics[i].color;
			mAlertGraphics[i].color = new Color(col.r, col.g, col.b, f);
		}

		mPanel.material.SetFloat("_Alpha", f);
	}

	private void FadeOut(float f)
	{
		FadeIn(1 - f);
	}
}
