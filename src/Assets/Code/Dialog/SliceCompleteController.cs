/*
 * Shows a theme banner that drops in from above: Initialize pushes TopContent 250 units up, Show
 * slides it down into view, and Exit or Hide slide it back up and call Exited.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class SliceCompleteController : DialogController 
{
	public Image Banner;
	public Text Title;
	public GameObject TopContent;
	
	private LifeFocusType mTheme;
	
	/// <summary>
	/// Initialize the dialog
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		
		MoveBy(TopContent, new Vector3(0, 250, 0));
		
		return true;
	}
	
	public void SetData(LifeFocusType theme)
	{
		mTheme = theme;
		
		Banner.sprite = ResourceManager.GetSprite("ThemeBanner_" + theme);
		
		Title.text = GameUtils.GetNaturalThemeName(theme).ToUpper();
		
		// SetTint runs last, so the banner ends up with the theme icon sprite rather than the
		// ThemeBanner one.
		SetTint();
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
		
		Entered();
	}

	/// <summary>
	/// Exit this dialog state
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);

		SlideUp(TopContent, 250, 0.75f, Exited, 0, EaseType.EaseOutQuart);
	}
	
	public void Show()
	{	
		SlideDown(TopContent, 250, 0.5f, null, 0, EaseType.EaseOutQuad);
	}
	
	public void Hide()
	{
		SlideUp(TopContent, 250, 0.75f, Exited, 0, EaseType.EaseOutQuart);
	}
	
	public void SpinTheWheel()
	{
	}	

	public void SetTint()
	{
		Banner.sprite = ResourceManager.GetSprite("ThemeIcon_" + GameUtils.GetThemeColorName(mTheme));
		Color c = ColorUtils.GetThemeShadowColor(mTheme);
		// Keeps the theme shadow color but forces its alpha to 0.5.
		c = new Color(c.r, c.g, c.b, 0.5f);
		Banner.color = c;
	}
}
