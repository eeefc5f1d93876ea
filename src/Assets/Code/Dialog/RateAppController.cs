/*
 * Shows a prompt asking the player to rate the app, sliding its panel up over a darkening overlay
 * and fading it out on exit. The buttons record the choice through SaveUtils (rated, never ask, or
 * nothing for later) and remove the dialog, and Exited tells Game.Instance.RateApp that the prompt
 * has closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
public class RateAppController : DialogController 
{
	public GameObject Darken;
	public GameObject Contents;					///<  The main contents panel

	public Text MainTitle;
	public Text SubTitle;

	private Graphic[] mGraphics;
	private Image mPanel;

	public List<Graphic> ExitButton;
	public override bool Initialize(string name)
	{
		base.Initialize(name);

		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		mPanel = Contents.GetComponent<Image>();
		mPanel.material = ColorUtils.GenericMaterial();
		// Collected after the exit button graphics are made transparent; FadeOut skips those
		// entries, so they keep that alpha.
		mGraphics = Contents.GetComponentsInChildren<Graphic>();
		
		for(int i = 0; i < ExitButton.Count; i++)
		{
			ExitButton[i].color = new Color(0f, 0f, 0f, 0f);
		}
		
		MoveBy(Contents, new Vector3(0, -1000, 0));
		FadeOut(0f);

		// Players who rated an earlier version get a different title and no subtitle.
		if(SaveUtils.RatedPreviousVersion())
		{
			MainTitle.text = "RATE THE\nNEW VERSION";
			SubTitle.gameObject.SetActive(false);
		}

		return true;
	}

	/// <summary>
	/// Terminate this dialog
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog state
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		FadeContents(Darken, 0.0f, 0.8f, 0.5f, null, 0, EaseType.EaseOutQuart);
		SlideUp(Contents, 1000, 0.6f, Entered, 0, EaseType.EaseOutQuad);
		Signal.AddListener(SigType.BackButton, new Callback(HandleBackButton), true);
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		FadeContents(Darken, 0.8f, 0f, 0.4f, null, 0, EaseType.EaseOutQuart);

		// The tween feeds FadeOut, which turns the eased value into falling alpha, and calls
		// Exited when it ends.
		Tween.CreateSequence("FadeOutRateApp", this.gameObject, Exited, 0f)
			.AddClip(Tween.OnUpdate(FadeOut, 0.5f, EaseType.EaseOutQuart))
				.Play();
	

		Signal.RemoveListener(SigType.BackButton, new Callback(HandleBackButton));
	}

	public void SetData(bool seenBefore = false)
	{
		if(!seenBefore)
		{
			return;
		}
	}

	/// <summary>
	/// Maps f to opacity 1 - f on every non-exit graphic and on the panel material's _Alpha, so f
	/// 0.25 gives alpha 0.75 and FadeOut(0f) in Initialize leaves everything opaque.
	/// </summary>
	private void FadeOut(float f)
	{
		for(int i = 0; i < mGraphics.Length; ++i)
		{
			//if this is the exit button, don't fade out yet. We want it to be clickable
			if(ExitButton.Contains(mGraphics[i]))
			{
				continue;
			}
			
			Color c = mGraphics[i].color;
			mGraphics[i].color = new Color(c.r, c.g, c.b, 1f - f);
		}
		mPanel.material.SetFloat("_Alpha", 1f-f);
	}
	private void FadeIn(float f)
	{
		for(int i = 0; i < mGraphics.Length; ++i)
		{
			Color c = mGraphics[i].color;
			mGraphics[i].color = new Color(c.r, c.g, c.b, f);
		}
		mPanel.material.SetFloat("_Alpha", f);
	}
	public override void Exited()
	{
		base.Exited();
		Game.Instance.RateApp.CloseRateAppPrompt();
	}
	
	public void RateApp()
	{
		Application.OpenURL(Game.Instance.Tuning.URL.AndroidRateURL);
		SaveUtils.RatedThisVersion(true);
		DialogManager.Instance.Remove("RateAppDialog");
	}

	public void NoThanks()
	{
		SaveUtils.NeverAskForRateAgain();
		DialogManager.Instance.Remove("RateAppDialog");
	}
	
	public void AskLater()
	{
		DialogManager.Instance.Remove("RateAppDialog");
	}

	/// <summary>
	/// The back button counts as Ask Later, so no choice is saved.
	/// </summary>
	private void HandleBackButton()
	{
		AskLater();
	}
}
