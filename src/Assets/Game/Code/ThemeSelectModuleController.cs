/*
 * Shows one theme choice in the theme selection dialog: an envelope with the theme's title that
 * fades in, can be picked once it is ready, and either slides off or, when chosen, opens and zooms
 * toward the UI camera. Initialize creates the envelope and SetData fills it from the pie's
 * progress and the theme. SlideEnter has to finish before SelectTheme will pass a pick on to the
 * ThemeSelectionDialog. The fades and slides are driven by OnUpdate callbacks, which receive an
 * eased value from 0 to 1.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ThemeSelectModuleController : DialogController 
{
	public Image Background;
	public Image Envelope;
	public Image Glow;
	public GameObject CheckMark;
    public Text Title;
	public RectTransform Rect;
	public GameObject SpineContainer;


	/// <summary>
	/// The envelope created in Initialize; SetData relies on it already being there.
	/// </summary>
	public EnvelopeControl Letter;

	/// <summary>
	/// True when the pie already has this theme chosen, in which case SelectTheme ignores taps.
	/// </summary>
	private bool mComplete;
	private int mPie;
	public LifeFocusType mTheme;
	/// <summary>
	/// Set only when the SlideEnter fade finishes, so taps during the entrance are ignored.
	/// </summary>
	private bool mReady = false;

	/// <summary>
	/// Horizontal distance used by SlideOutUpdate; it is stored here because the update callback
	/// only receives the eased value.
	/// </summary>
	private float mSlideAmount = 0.0f;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

		GameObject letter = ResourceManager.Create("Envelope");
		Letter = letter.GetComponent<EnvelopeControl>();

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

	public override void Enter()
	{
		base.Enter();

		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	public void SetData(LifeFocusType theme, int pie, LifeFocusType background)
	{
		mPie = pie;
		mTheme = theme;

		mComplete = Game.Instance.Progress.Pies[pie].IsThemeChosen(theme);
		Letter.Initialize(pie, mTheme, 5, SpineContainer.transform);
		Letter.SetPosAndScale(Vector3.zero, 50);
		Title.text = GameUtils.GetNaturalThemeName(theme).ToUpper();
		// Alpha 0 keeps the title invisible until EnterUpdate raises it; the colour comes from the
		// background theme, not the module's own theme.
		Title.color = GetTextColor(background, 0);
	}

	public void SlideEnter(float time, float delay)
	{
		// After the stagger delay the envelope is shown and the title and glow fade in over 0.5 s;
		// finishing that fade is what sets mReady.
		Wait.For(delay, ()=> 
		{
			Letter.ShowEnvelope(false);
			Tween.CreateSequence("seq", gameObject, ()=>
			{
				mReady = true;
			}, 0)
			.AddClip(Tween.OnUpdate(EnterUpdate, 0.5f, EaseType.EaseInOutQuad, 0))
			.Play();
		});
	}

	public void EnterUpdate(float val)
	{
		Color col = Title.color;
		// Keeps the title's RGB from SetData and replaces only the alpha.
		Title.color = new Color(col.r, col.g, col.b, val);
		Glow.color = new Color(1, 1, 1, val);
	}

	public void SlideExit(float amount, float time, float delay)
	{
		mSlideAmount = amount;
		TweenSequence seq = Tween.CreateSequence("seq", gameObject, null, delay);
		seq.AddClip(Tween.OnUpdate(SlideOutUpdate, time, EaseType.EaseInQuad, 0)).Play();
	}

	public void SlideOutUpdate(float val)
	{
		// Example: amount -600 and val 0.5 put the module at x = -300 with the title at half
		// opacity; y is always set to 0.
		float x = Mathf.Lerp(0, mSlideAmount, val);
		Rect.anchoredPosition = new Vector2(x, 0);

		Color col = Title.color;
		Title.color = new Color(col.r, col.g, col.b, 1-val);
	}

	public void SelectTheme()
	{
		if ( mComplete )
		{
			return;
		}

		if ( !mReady )
		{
			return;
		}

		// The module looks up its parent dialog by name and casts it, so the dialog registered
		// under that name must be a ThemeSelectionController.
		ThemeSelectionController dialog = (ThemeSelectionController)DialogManager.Instance.GetDialog("ThemeSelectionDialog");
		dialog.SelectTheme(mTheme);
	}

	public void ActivateSelection()
	{
		// Three sequences on the letter start together: a 1 s move, a 1 s scale up to 40 and a 0.3
		// s title fade; only the move's completion opens the letter.
		Letter.OpenEnvelope(false, false, null);
		TweenSequence seq = Tween.CreateSequence("seq", Letter.gameObject, ()=>
		{
			ShowLetter();
		}, 0);
		Vector3 pos = Letter.gameObject.transform.position;
		Vector3 cameraPos =CameraManager.Instance.GetCameraObject("UI").gameObject.transform.position;
		// The target sits 4 units below the UI camera in x and y but keeps the letter's own z.
		seq.AddClip(Tween.MoveTo(new Vector3(cameraPos.x, cameraPos.y - (4f), pos.z), 1.0f, EaseType.EaseInOutQuad, 0, false));
		seq.Play();

		TweenSequence seq2 = Tween.CreateSequence("seq", Letter.gameObject, null, 0);
		seq2.AddClip(Tween.ScaleTo(Vector3.one * 40,1.0f, EaseType.EaseInOutQuad, 0.0f));
		seq2.Play();

		TweenSequence seq3 = Tween.CreateSequence("seq", Letter.gameObject, null, 0); 
		seq3.AddClip(Tween.OnUpdate(FadeOutName, 0.3f, EaseType.Linear, 0));
		seq3.Play();
	}

	public void FadeOutName(float val)
	{
		Color col = Title.color;
		Title.color = new Color(col.r, col.g, col.b, 1 - val);
	}

	public void ShowLetter()
	{
		Letter.RemoveLetter(true, null);
	}

	public void FlipLetter()
	{
	}

	private Color GetGlowColor(LifeFocusType t)
	{

		switch (t)
		{
		case LifeFocusType.Love:
			return Utils.PSDColor(223, 57, 59, 255);
		case LifeFocusType.Knowledge:
			return Utils.PSDColor(173, 98, 200, 255);
		case LifeFocusType.Wellness:
			return Utils.PSDColor(245, 90, 200, 255);
		case LifeFocusType.Nature:
			return Utils.PSDColor(14, 200, 165, 255);
		case LifeFocusType.Spirituality:
			return Utils.PSDColor(80, 200, 240, 255);
		case LifeFocusType.Creativity:
			return Utils.PSDColor(254, 200, 38, 255);
		}

		return Utils.PSDColor(200, 200, 200, 255);
	}

	private Color GetFillColor(LifeFocusType t)
	{
		switch (t)
		{
		case LifeFocusType.Love:
			return Utils.PSDColor(195, 25, 25, 255);
		case LifeFocusType.Knowledge:
			return Utils.PSDColor(127, 12, 242, 255);
		case LifeFocusType.Wellness:
			return Utils.PSDColor(182, 28, 156, 255);
		case LifeFocusType.Nature:
			return Utils.PSDColor(1, 166, 70, 255);
		case LifeFocusType.Spirituality:
			return Utils.PSDColor(0, 135, 255, 255);
		case LifeFocusType.Creativity:
			return Utils.PSDColor(240, 162, 11, 255);
		}

		return Utils.PSDColor(100, 100, 100, 255);
	}

	private Color GetTextColor(LifeFocusType t, int alpha)
	{
		// Any theme other than the six listed gets dark grey with the requested alpha.
		switch (t)
		{
		case LifeFocusType.Love:
			return Utils.PSDColor(90, 30, 30, alpha);
		case LifeFocusType.Knowledge:
			return Utils.PSDColor(70, 30, 89, alpha);
		case LifeFocusType.Wellness:
			return Utils.PSDColor(93, 25, 79, alpha);
		case LifeFocusType.Nature:
			return Utils.PSDColor(30, 80, 40, alpha);
		case LifeFocusType.Spirituality:
			return Utils.PSDColor(35, 70, 130, alpha);
		case LifeFocusType.Creativity:
			return Utils.PSDColor(88, 71, 24, alpha);
		}

		return Utils.PSDColor(50, 50, 50, alpha);
	}


}
