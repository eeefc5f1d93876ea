/*
 * A reusable yes/no dialog. SetData fills the title and body and stores the OK and Cancel actions.
 * Each button removes the dialog and hands its action to DialogManager.Remove. Initialize makes
 * every panel graphic transparent. Enter and Exit then run a darken fade alongside a tween that
 * drives FadeIn or FadeOut, and they add and remove the back-button listener, which acts as
 * Cancel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Generic Dialog Controller for YES/NO dialogs.
/// Generic YES/NO dialogs have become disgraceful code duplication mountain in this codebase,
/// so lets make it less of a horrific user experience and fix it.
/// </summary>
public class GenericChoiceDialog : DialogController {
	public GameObject Panel;
	public GameObject Darken;

	public Text TitleText;
	public Text TextBody; //an actual text body

	public Text ConfirmText;
	public Text CancelText;

	public bool UseText;

	private const float WIDTH = 540.0f;

	Graphic[] mPanelGraphics;
	Image mGradient;

	System.Action mOnOk;
	System.Action mOnCancel;

	public override bool Initialize(string name) {
		base.Initialize(name);

		// Set up the dialog.
		Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

		// BEGIN txt-note: increase the panel height if we're using a text body.
		if (UseText) {
			TextBody.gameObject.SetActive(true);
			var rect = Panel.GetComponent<RectTransform>();
			var size = rect.sizeDelta;
			// Only the height grows, by the body's preferred height: a 300-pixel panel with a
			// 120-pixel body becomes 420 pixels tall.
			rect.sizeDelta = new Vector2(size.x, size.y + TextBody.preferredHeight);
		}
		// END.

		mPanelGraphics = Panel.GetComponentsInChildren<Graphic>();
		mGradient = Panel.GetComponent<Image>();
		// FadeIn and FadeOut drive the "_Alpha" float on this material, so the panel image needs
		// it set here before either runs.
		mGradient.material = ColorUtils.GenericMaterial();

		Graphic[] gos = Panel.GetComponentsInChildren<Graphic>();
		for (int gIter = 0; gIter < gos.Length; ++gIter) {
			Color col = gos[gIter].color;
			// Zeroing every alpha lets FadeIn start from invisible. FadeIn later writes alpha as
			// f, so every graphic ends fully opaque whatever its authored alpha was.
			gos[gIter].color = new Color(col.r, col.g, col.b, 0.0f);
		}

		return true;
	}

	public override void Enter() {
		base.Enter();
		// Entered is reported when the darken fade ends. The panel fade runs as a separate tween
		// of the same length and easing.
		FadeContents(Darken, 0.0f, 0.8f, 0.5f, Entered, 0.0f, EaseType.EaseOutQuart);
		var t = Tween.CreateSequence("GenericFadeIn", gameObject);
		t.AddClip(Tween.OnUpdate(FadeIn, 0.5f, EaseType.EaseOutQuart));
		t.Play();
		Signal.AddListener(SigType.BackButton, OnBackButton, true);
	}

	public override void Exit(bool terminate) {
		base.Exit(terminate);
		FadeContents(Darken, 0.8f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseOutQuart);
		var t = Tween.CreateSequence("GenericFadeOut", gameObject);
		t.AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.EaseOutQuart));
		t.Play();
		// Without this removal, a back press during the exit fade would call Cancel again.
		Signal.RemoveListener(SigType.BackButton, OnBackButton);
	}

	public void SetData(string i_header, string i_body, System.Action i_OK, System.Action i_Cancel) {
		TitleText.text = i_header;
		TextBody.text = i_body;
		mOnOk = i_OK;
		mOnCancel = i_Cancel;
	}

	public void SetConfirmAction(System.Action onConfirm) {
		// Replaces only the OK action; the Cancel action set earlier stays.
		mOnOk = onConfirm;
	}

	public void OnOKButton() {
		DialogManager.Instance.Remove("GenericChoiceDialog", mOnOk);
	}

	public void OnCancelButton() {
		DialogManager.Instance.Remove("GenericChoiceDialog", mOnCancel);
	}

	private void OnBackButton() {
		// Back is treated the same as Cancel.
		OnCancelButton();
	}

	private void FadeIn(float f) {
		for (int gIter = 0; gIter < mPanelGraphics.Length; ++gIter) {
			Color col = mPanelGraphics[gIter].color;
			mPanelGraphics[gIter].color = new Color(col.r, col.g, col.b, f);
		}
		mGradient.material.SetFloat("_Alpha", f);
	}

	private void FadeOut(float f) {
		for (int gIter = 0; gIter < mPanelGraphics.Length; ++gIter) {
			Color col = mPanelGraphics[gIter].color;
			mPanelGraphics[gIter].color = new Color(col.r, col.g, col.b, 1 - f);
		}
		// Mirrors FadeIn: f going from 0 to 1 takes every alpha from 1 down to 0.
		mGradient.material.SetFloat("_Alpha", 1 - f);
	}
}
