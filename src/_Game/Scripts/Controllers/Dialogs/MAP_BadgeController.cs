using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MAP_BadgeController : DialogController
{
	public Image HighlightRing;
	public Image InnerCircle;
	public Image Icon;
	public Text StarText;
	public Text LevelRange;

	int mPie;
	int mSlice;
	
	public override bool Initialize(string name)
	{
		//do any additional initialization here
		//don't call base.Init() until after your custom stuff. That calls the Init() event which should be the last to fire
		base.Initialize(name);
		
		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}

	public void SetData(int pie, int slice)
	{
		mPie = pie;
		mSlice = slice;

		LifeFocusType theme = Game.Instance.Progress.GetSliceTheme(pie, slice);
		string themeName = GameUtils.GetNaturalThemeName(theme);

		// "Unknown" means the slice has no theme yet, so it shows a smaller lock icon instead.
		if (themeName != "Unknown") {
			Icon.sprite = ResourceManager.GetSprite("Icon_" + themeName);
			Icon.gameObject.transform.localScale = Vector3.one;
		}
		else {
			Icon.sprite = ResourceManager.GetSprite("Icon_Lock");
			Icon.gameObject.transform.localScale = Vector3.one * 0.7f;
		}

		Icon.color = ColorUtils.GetThemeBadgeIconColor(theme);
		InnerCircle.color = ColorUtils.GetThemeBadgeInnerColor(theme);
		HighlightRing.color = ColorUtils.GetThemeBadgeBorderColor(theme);

		List<long> levelIds = Game.Instance.Progress.GetLevelsInProgressPack(pie, slice);

		// min starts high and max at zero so the first level sets both. Each level counts for 3
		// possible stars, so orders 12, 15 and 13 give "12-15" and 9 possible stars.
		if (levelIds.Count > 0) {
			int min = 99999;
			int max = 0;
			int totalStars = 0;
			int totalPossibleStars = 0;

			for (int i=0; i<levelIds.Count; i++) {
				int order = Game.Instance.GetUltimateLevelOrder(levelIds[i]);
				if (min > order) { min = order; }
				if (max < order) { max = order; }

				LevelSaveData levelData = SaveUtils.GetLevelSaveData(levelIds[i]);

				totalStars+=levelData.StarCount;
				totalPossibleStars +=3;
			}

			SetStarCount(totalStars, totalPossibleStars);
			SetLevelRange(min, max);
		}
		else {
			// An empty pack shows 0/0 and "?/?" in place of a range.
			SetStarCount(0, 0);
			LevelRange.text = "?/?";
		}
	}

	public void GoToThisSlice()
	{
		// Slices without a theme cannot be travelled to.
		if (!Game.Instance.Progress.SliceHasTheme(mPie, mSlice))
			return;
	
		// The badge's grandparent is cast to the menu panel. The explicit cast throws if it is a
		// different dialog type.
		MenuPanelController parent = ((MenuPanelController)ModuleParent.ModuleParent);
		
		// The map transition is handed to ForceClose as a callback rather than run here.
		parent.ForceClose(delegate() {
			Game.Instance.TransitionToSliceOnMap(mPie, mSlice);
		});

	}

	public void SetAnchoredPosition(Vector2 pos)
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		rt.anchorMin = pos;
		rt.anchorMax = pos;
	}

	public void SetStarCount(int earned, int total)
	{
		StarText.text = earned.ToString() + "/" + total.ToString();
	}
	
	public void SetLevelRange(int min, int max)
	{
		LevelRange.text = min.ToString() + "-" + max.ToString();
	}

	// Called once when the dialog is initially entered,
	// but only after the entered anime has played.
	public override void Enter()
	{
		base.Enter();
		Entered();
	}
	
	// Call this to close.
	// You should use the OnExited() event to techtonically close,
	// though. Cleanup should be done there.
	public override void Exit(bool terminate=false)
	{
		base.Exit(terminate);
		Exited();
	}
}
