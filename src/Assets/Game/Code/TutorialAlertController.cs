/*
 * Shows a tutorial message panel, with an optional button, at the bottom, middle or top of the
 * screen. SetPosition takes the message settings, sizes and anchors the panel from the text's
 * preferred height, and works out the off-screen slide distance. Enter then slides the content in
 * from that side or fades it in, and Exit fades it out before calling Exited. Fading sets the
 * alpha of every Graphic under the panel and the _Alpha float on the panel's own material copy.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialAlertController : DialogController 
{
    public GameObject MessageText;
    public GameObject ButtonText;
    public GameObject Content;
    public GameObject Panel;

	private Image mPanel;

    private Graphic[] mAlertGraphics;
	/// <summary>
	/// Defaults to middle until SetPosition overwrites it with the first string. Any value other
	/// than bottom, middle or top acts like middle on Enter but leaves the panel layout unchanged.
	/// </summary>
	private string mPosition = "middle";
	private string mMessage;
	private float mOffset;
    public bool ButtonTrue { get; set; }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

		mPanel = Panel.GetComponent<Image>();
		mPanel.material = ColorUtils.TutorialMaterial();
		mAlertGraphics = Panel.GetComponentsInChildren<Graphic>();
		// The panel ends up with its own copy of the TutorialGradient material, and that copy is
		// what FadeIn and FadeOut write _Alpha to.
		mPanel.material = new Material(Resources.Load<Material>("Game/Materials/TutorialGradient"));


		// The middle position starts transparent so it can fade in; the other positions start
		// opaque because they slide in instead.
		if ( mPosition == "middle" )
		{
			FadeIn(0);
		}
		else
		{
			FadeIn(1);
		}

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
			// Content is pushed mOffset below its resting spot and then slides back up by the same
			// amount, so it enters from off-screen.
			MoveBy(Content, new Vector3(0, -mOffset));
			SlideUp(Content, mOffset, 0.5f, Entered, 0.2f, EaseType.EaseOutQuint);
			break;
		case "middle":
			FadeIn(0);
			Tween.CreateSequence("TutFade", gameObject, Entered, 0.2f)
			     .AddClip(Tween.OnUpdate(FadeIn, 0.25f, EaseType.Linear))
			     .Play();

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
		for (int i = 0; i < mAlertGraphics.Length; i++)
		{
			Color col = mAlertGraphics[i].color;
			mAlertGraphics[i].color = new Color(col.r, col.g, col.b, 1-f);
		}

		mPanel.material.SetFloat("_Alpha", 1-f);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		Tween.CreateSequence("TutFade", gameObject, Exited, 0)
		     .AddClip(Tween.OnUpdate(FadeOut, 0.25f, EaseType.Linear, 0))
		     .Play();
	}

	public void SetPosition(string[] indexStrings)
	{
		// Expects at least two strings, the position and the message; a third string adds the
		// button and sets its label.
		mPosition = indexStrings[0];
		MessageText.GetComponent<Text>().text = indexStrings[1];
        if (indexStrings.Length == 3)
        {
            ButtonTrue = true;
            ButtonText.GetComponent<Text>().text = indexStrings[2];
        }
        else
        {
            ButtonTrue = false;
        }

		RectTransform rt = Panel.GetComponent<RectTransform>();
		// Height example: a preferred text height of 60 with a button gives 100 + 60 + 105 = 265;
		// without a button it is 100 + 60 + 7 = 167.
		float contentHeight = 100 + MessageText.GetComponent<Text>().preferredHeight;
	    float buttonPy = 105f;

        if(ButtonTrue == false)
        {
            buttonPy = 0;
            contentHeight += 7f;
        }

        float totalHeight = buttonPy + contentHeight;

		// The slide distance is a quarter of the screen height plus the panel height, e.g. a 1920
		// px screen and a 265 panel give 480 + 265 = 745.
		mOffset = UnityEngine.Screen.height * 0.25f + totalHeight;

		switch (mPosition)
		{
		// Every position uses a 540-wide panel centred on its horizontal anchor: bottom grows
		// upward from 3% of the height, middle is centred at half height, and top hangs down from
		// 85%.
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
		default:
		
			break;
		}
	}
}
