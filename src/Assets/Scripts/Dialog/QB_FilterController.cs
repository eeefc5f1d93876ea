/*
 * Acts as one theme filter button in the quote browser. It shows the theme's icon and name, or an
 * all-quotes icon and "ALL" for LifeFocusType.None. Presses go to the parent browser unless its
 * filters are sliding. Select switches to a theme-coloured base with white icon and text. Unselect
 * runs SetData again to bring back the plain look.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_FilterController : DialogController
{
	#region Exposed Variables
	
	public Image Base;
	public Image Icon;
	public Text ThemeText;
	#endregion Exposed Variables

	#region Hidden Variables
	private LifeFocusType mType;
	private bool mSelected = false;

	#endregion Hidden Variables

	public override bool Initialize(string name)
	{
		base.Initialize(name);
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

	public void SetData(LifeFocusType type)
	{
		mType = type;

		if(type != LifeFocusType.None)
		{
			string themeName = GameUtils.GetNaturalThemeName(type);
			Icon.sprite = ResourceManager.GetSprite("Icon_" + themeName);
			Icon.color = ColorUtils.GetThemeIconColor(type);			
			ThemeText.text = themeName.ToUpper();
		}
		else
		{
			Icon.sprite = ResourceManager.GetSprite("Icon_AllQuotes");
			Icon.color = ColorUtils.GetThemeIconColor(type);
			ThemeText.text = "ALL";
		}

		// Resets to the unselected look: white base, no material and grey text, undoing Select.
		Base.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		Base.material = null;
		ThemeText.color = Utils.PSDColor(92,92,92,255);
	}
	
	public void HandlePress()
	{
		QuoteBrowserController QBC = ModuleParent as QuoteBrowserController;
		// Presses are ignored while the browser's filter row is sliding.
		if(QBC != null && !QBC.SlidingFilters)
		{
			QBC.SelectFilter(mType);
		}
	}
	
	public void Select()
	{
		Base.GetComponent<Image>().color = ColorUtils.GetThemeIconColor(mType);
		Icon.GetComponentInChildren<Image>().color = Color.white;
		ThemeText.GetComponentInChildren<Text>().color = Color.white;
	}
	
	public void Unselect()
	{
		SetData(mType);
	}
}
