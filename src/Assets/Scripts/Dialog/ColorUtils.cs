/*
 * Maps each LifeFocusType theme to its palette colours and loads the dialogs' materials from
 * Resources. Every public colour getter hands off to one of three private switches (FillColor,
 * GlowColor or DarkColor), so several UI parts share one colour per theme. Material getters build
 * a resource name and load it through LoadMaterial; the themed ones first append "_" and the
 * theme's colour name. Nothing is cached, so each call loads again.
 */
using UnityEngine;

/// <summary>
/// The colours and materials of the game's dialogs.  Each theme (life focus) has a fill colour, a light glow colour
/// and a dark colour (the palette of the theme selection); themed materials are the ones of the theme's colour name.
/// </summary>
public static class ColorUtils
{
	/// <summary>
	/// Put in front of every name in LoadMaterial, so "GenericGradient" loads
	/// "Game/Materials/GenericGradient" from a Resources folder.
	/// </summary>
	private const string k_MaterialPath = "Game/Materials/";		// Where the dialogs' materials are.

	#region Theme colours
	public static Color LifeFocusButtonColor(LifeFocusType theme)
	{
		return FillColor(theme);
	}

	public static Color GetThemeIconColor(LifeFocusType theme)
	{
		return FillColor(theme);
	}

	public static Color SolveButtonColor(LifeFocusType theme)
	{
		return FillColor(theme);
	}

	public static Color GetThemeMarkerCenterColor(LifeFocusType theme)
	{
		return FillColor(theme);
	}

	/// <summary>
	/// A badge takes all three tones of its theme: the dark colour for the icon, the fill colour
	/// inside and the glow colour for the border.
	/// </summary>
	public static Color GetThemeBadgeIconColor(LifeFocusType theme)
	{
		return DarkColor(theme);
	}

	public static Color GetThemeBadgeInnerColor(LifeFocusType theme)
	{
		return FillColor(theme);
	}

	public static Color GetThemeBadgeBorderColor(LifeFocusType theme)
	{
		return GlowColor(theme);
	}

	public static Color PreGameRearBannerColor(LifeFocusType theme)
	{
		return DarkColor(theme);
	}

	public static Color PreGameScoreCardColor(LifeFocusType theme)
	{
		return GlowColor(theme);
	}

	public static Color GetThemeShadowColor(LifeFocusType theme)
	{
		return DarkColor(theme);
	}
	#endregion

	#region Materials
	public static Material GenericMaterial()
	{
		return LoadMaterial("GenericGradient");
	}

	public static Material TutorialMaterial()
	{
		return LoadMaterial("TutorialGradient");
	}

	public static Material LargeTutorialMaterial()
	{
		return LoadMaterial("LargeTutorialGradient");
	}

	public static Material MenuPanelMaterial()
	{
		return LoadMaterial("MenuPanelGradient");
	}

	/// <summary>
	/// The material of a tab of the menu panel (tabs count from 1).
	/// </summary>
	public static Material MenuTabMaterial(int tab)
	{
		// Tab 1 loads "Game/Materials/MenuTabGradient_1". For a tab number with no matching
		// material, Resources.Load returns null.
		return LoadMaterial("MenuTabGradient_" + tab);
	}

	/// <summary>
	/// The three score banner parts each load a different material for the same theme.
	/// </summary>
	public static Material ScoreBannerCenterGradient(LifeFocusType theme)
	{
		return LoadThemeMaterial("ScoreBannerCenterGradient", theme);
	}

	public static Material ScoreBannerLeftGradient(LifeFocusType theme)
	{
		return LoadThemeMaterial("ScoreBannerLeftGradient", theme);
	}

	public static Material ScoreBannerRightGradient(LifeFocusType theme)
	{
		return LoadThemeMaterial("ScoreBannerRightGradient", theme);
	}

	public static Material LargeDialogThemedGradient(LifeFocusType theme)
	{
		return LoadThemeMaterial("LargeDialogGradient", theme);
	}

	public static Material LifeFocusRadialGrad(LifeFocusType theme)
	{
		return LoadThemeMaterial("RadialGradient", theme);
	}

	public static Material BonusBannerMat(LifeFocusType theme)
	{
		return LoadThemeMaterial("BonusBannerGradient", theme);
	}
	#endregion

	#region Private
	/// <summary>
	/// Themes that no case lists fall through to a mid grey (100, 100, 100), so the getters still
	/// return a colour.
	/// </summary>
	private static Color FillColor(LifeFocusType theme)
	{
		switch (theme)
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

	/// <summary>
	/// For each theme this is the lighter tone next to FillColor. Unlisted themes get a light grey
	/// (200, 200, 200).
	/// </summary>
	private static Color GlowColor(LifeFocusType theme)
	{
		switch (theme)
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

	/// <summary>
	/// The darker tone of each theme. Unlisted themes get a dark grey (50, 50, 50).
	/// </summary>
	private static Color DarkColor(LifeFocusType theme)
	{
		switch (theme)
		{
		case LifeFocusType.Love:
			return Utils.PSDColor(90, 30, 30, 255);
		case LifeFocusType.Knowledge:
			return Utils.PSDColor(70, 30, 89, 255);
		case LifeFocusType.Wellness:
			return Utils.PSDColor(93, 25, 79, 255);
		case LifeFocusType.Nature:
			return Utils.PSDColor(30, 80, 40, 255);
		case LifeFocusType.Spirituality:
			return Utils.PSDColor(35, 70, 130, 255);
		case LifeFocusType.Creativity:
			return Utils.PSDColor(88, 71, 24, 255);
		}

		return Utils.PSDColor(50, 50, 50, 255);
	}

	/// <summary>
	/// For example, ("RadialGradient", theme) loads "RadialGradient_" followed by the colour name
	/// that GameUtils.GetThemeColorName returns for that theme.
	/// </summary>
	private static Material LoadThemeMaterial(string name, LifeFocusType theme)
	{
		return LoadMaterial(name + "_" + GameUtils.GetThemeColorName(theme));
	}

	private static Material LoadMaterial(string name)
	{
		// Resources.Load returns the shared asset, not a copy. Code that changes one material's
		// properties should wrap it in new Material first, as the tutorial alert does with its
		// gradient.
		return Resources.Load<Material>(k_MaterialPath + name);
	}
	#endregion
}
