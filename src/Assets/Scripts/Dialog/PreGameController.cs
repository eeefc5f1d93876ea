/*
 * Runs the dialog shown before a level starts or restarts. It paints the level's theme colours,
 * fills in the saved score and stars, adds booster buttons and an objectives module, and attaches
 * a leaderboard module. The Play button then starts the level, restarts it, or opens the
 * more-lives dialog. Initialize first moves the main panel 1100 units down, so the 1100-unit
 * SlideUp in Enter brings it back to its place. SetData must run before the dialog is used, and
 * its setup runs only once per instance. SetBoosters runs before SetObjectives because the booster
 * count decides the panel height and whether the booster row shows.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class PreGameController : DialogController
{
	#region Exposed Variables

	/// <summary>
	/// Base panel height, in spite of its name; SetFinalSize adds extra space to it.
	/// </summary>
	private const float WIDTH = 590.0f;
	
	public GameObject MainContainer;
	public Image ScoreBox;
	public List<Graphic> ColoredGraphics;
	public List<Image> BannerFolds;
	public Image LeftTassle;
	public Image RightTassle;
	public Image CenterBanner;
	public GameObject LeaderBoardContainer;

	/// <summary>
	/// Set once SetObjectives has finished, so later calls do not add a second objectives module.
	/// </summary>
	private bool mObjectivesSet = false;
	
	public GameObject LevelScoreContainer;
	public Image[] ImageStars;
	public Image ImageIconTheme;
	public Text TextLevel;
	public Text TextScore;

	public GameObject LevelContainer;

	public GameObject LevelStatusContainer;
	public Image ImageLevelStatusIcon;
	public Text TextLevelStatus;

	public GameObject ObjectiveContainer;
	private List<ObjectiveData> mObjectives = new List<ObjectiveData>();

	public GameObject BoosterContainer;

	public GameObject Darken;
	public Button ButtonPlay;
	
	#endregion Exposed Variables

	#region Hidden Variables

	/// <summary>
	/// Holds the objectives module used only when the level has no shown objectives; Exit kills it
	/// if it exists.
	/// </summary>
	private PG_SimpleController mSimpleController;
	private bool mInitialized = false;
	private LevelData mData;
	private int mLevelIndex;
	private int mBoosterCount;
	private int mLevelSeq;
	private LifeFocusType mTheme;
	/// <summary>
	/// Panel height worked out by SetFinalSize and written to the main panel's sizeDelta.
	/// </summary>
	private float mFinalHeight;

	private RectTransform mMainRT;

	#endregion Hidden Variables

	public string TitleText
	{
		get
		{
			return "LEVEL " + Game.Instance.GetUltimateLevelOrder(mData.ID);
		}
	}

	public long LevelID
	{
		get
		{
			return mData.ID;
		}
	}

	public override bool Initialize(string name)
	{
		// Darken starts fully clear; Enter fades it up to 0.75 alpha.
		Darken.GetComponent<Image>().color = new Color(0.0f,0.0f,0.0f,0.0f);

		mMainRT = MainContainer.GetComponent<RectTransform>();

		base.Initialize(name);
		
		MoveBy(MainContainer, new Vector3(0.0f,-1100.0f));
		return true;
	}

	public override void Enter()
	{
		if(Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}

		// The button stays off until Entered is called when the slide-up ends, so a level cannot
		// start mid-animation.
		ButtonPlay.interactable = false;
		
		// Slides the panel up 1100 units over 0.75 s after a 0.2 s delay, and calls Entered when
		// it lands.
		SlideUp(MainContainer, 1100.0f, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
		Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine);

		// The map HUD is removed and the menu panel hidden while this dialog is open; CloseWindow
		// and the more-lives cancel path show them again.
		DialogManager.Instance.Remove(DialogType.MapHUD);
		DialogManager.Instance.Hide(DialogType.MenuPanelDialog);

		Signal.AddListener(SigType.BackButton, HandleBackButton);

		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		SlideDown(MainContainer, 1100.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
		// Exited is the fade's callback, so the exit finishes only after the 0.5 s fade-out.
		Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);
		if(Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}
		
		if(mSimpleController != null)
		{
			mSimpleController.Kill();
		}

		DialogManager.Instance.Remove(DialogType.LeaderboardDialog);

		Signal.RemoveListener(SigType.BackButton, HandleBackButton);

		base.Exit(terminate);
	}

	/// <summary>
	/// Reads the theme, the list index, the level data and the display order for the level, then
	/// builds every section. The mInitialized guard means only the first level ID given to an
	/// instance is ever used.
	/// </summary>
	private void BaseSetData(long levelId)
	{
		if(mInitialized)
		{
			return;
		}

		mTheme = Game.Instance.Progress.GetThemeOfLevel(levelId);

		int l_level = Game.Instance.GetLevelIndexFromUnorderedList(levelId);
		mLevelIndex = l_level;
		mData = Game.Instance.GetLevelDataFromUnorderedList(l_level);
		int level = Game.Instance.GetUltimateLevelOrder(levelId);
		mLevelSeq = level;

		mInitialized = true;

		SetColors();
		UpdateLevelScoreAndStars(level);
		// Must come before SetObjectives, which reads mBoosterCount.
		SetBoosters(level);
		SetObjectives();

		LeaderboardController controller = (LeaderboardController)DialogManager.Instance.AddModule(DialogType.LeaderboardDialog, this, LeaderBoardContainer);
		controller.SetData(mLevelSeq);
	}

	/// <summary>
	/// i_InLevel sends Play to RestartLevel (the dialog was opened from inside a level) and
	/// otherwise to StartLevel. Old listeners are cleared first so one press never fires both.
	/// </summary>
	public void SetData(long levelId, bool i_InLevel = false)
	{
		BaseSetData(levelId);

		if(i_InLevel)
		{
			ButtonPlay.onClick.RemoveAllListeners();
			ButtonPlay.onClick.AddListener(RestartLevel);
		}
		else
		{
			ButtonPlay.onClick.RemoveAllListeners();
			ButtonPlay.onClick.AddListener(StartLevel);
		}
	}

	public void CloseWindow()
	{
		// Ignored until the slide-in has finished.
		if(!IsEntered) { return; }

		DialogManager.Instance.Show(DialogType.MapHUD);
		DialogManager.Instance.Show(DialogType.MenuPanelDialog);
		DialogManager.Instance.Remove(DialogType.PreGameDialog);

		
		// On the map, the map manager is told to rest; from anywhere else the game goes back to
		// the current area's map.
		if(Game.Instance.CurrentState == GameState.Map)
		{
			Game.Instance.CurrentMapManager.Rest();
		}
		else
		{
			Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
		}
	}

	public void StartLevel()
	{
		if(!IsEntered) { return; }

		DialogManager.Instance.Remove(DialogType.PreGameDialog);

		// Goes straight in when there is at least one life or infinite lives are on. Otherwise the
		// more-lives dialog gets two callbacks: one enters the level, and the other brings back
		// the HUD and menu panel hidden in Enter.
		if(Inventory.Instance.CountOf(RCRID.Life) > 0 || SaveUtils.InfiniteLivesActive())
		{
			Game.Instance.TransitionToLevel(mLevelIndex);
			Game.Instance.CurrentMapManager.Lock();
		}
		else
		{
			MoreLivesController controller = (MoreLivesController)DialogManager.Instance.Show(DialogType.MoreLivesDialog);
			controller.SetData(
				delegate()
				{
					Game.Instance.TransitionToLevel(mLevelIndex);
					Game.Instance.CurrentMapManager.Lock();
				},
				delegate()
				{
					DialogManager.Instance.Show(DialogType.MapHUD);
					DialogManager.Instance.Show(DialogType.MenuPanelDialog);
				},
				string.Empty
			);
		}
	}
	
	private void RestartLevel()
	{
		// Only the life count is checked here. Without a life, declining in the more-lives dialog
		// goes back to the map instead of back to the level. The pre-game dialog is removed on
		// both paths.
		if(Inventory.Instance.CountOf(RCRID.Life) > 0)
		{
			Game.Instance.RestartLevel(null);
		}
		else
		{
			MoreLivesController controller = (MoreLivesController)DialogManager.Instance.Show(DialogType.MoreLivesDialog);
			controller.SetData(
				delegate()
				{
					Game.Instance.RestartLevel(null);
				},
				delegate()
				{
					Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
				},
				string.Empty
			);
		}

		DialogManager.Instance.Remove(DialogType.PreGameDialog);
	}
	
	public void ContinuePlaying()
	{
		DialogManager.Instance.Remove(DialogType.PreGameDialog);
		if(Globals.Level != null)
		{
			Globals.Level.Resume(true, false);
		}
	}

	/// <summary>
	/// Example: two boosters and no shown objectives give 590 + 135 + 65 = 790.
	/// </summary>
	private void SetFinalSize()
	{
		mObjectives = FilterObjectives(mData.Objectives);

		mFinalHeight = WIDTH;

		if(mBoosterCount > 0)
			mFinalHeight += 135.0f;

		if(mObjectives.Count == 0)
			mFinalHeight += 65;
	}

	private void SetObjectives()
	{
		if(mObjectivesSet)
			return;

		mObjectives = FilterObjectives(mData.Objectives);

		SetFinalSize();

		mMainRT.sizeDelta = new Vector2(WIDTH, mFinalHeight);

		// With more than three objectives the method returns here, before the booster, status and
		// done-flag steps below.
		if(mObjectives.Count > 3)
		{
			Logger.Log("Error! Too many objectives to handle!", Logger.Level.ERROR, LogTag.Default);
			return;
		}
		else if(mObjectives.Count == 0)
		{
			// With no objectives, the level container moves down to y = -480 and the simple module
			// fills the objective area.
			RectTransform lTransform = LevelContainer.GetComponent<RectTransform>();
			lTransform.anchoredPosition = new Vector2(0.0f, -480.0f);

			mSimpleController = (PG_SimpleController)DialogManager.Instance.AddModule(DialogType.PG_SimpleModule, this, ObjectiveContainer);
			mSimpleController.Play(this);
		}
		else
		{
			PG_DynamicController lController = (PG_DynamicController)DialogManager.Instance.AddModule(DialogType.PG_DynamicSmallModule, this, ObjectiveContainer);
			// The last argument tells the module whether the level is in a non-Normal mode.
			lController.SetData(mObjectives, mTheme, mData.Mode != LevelModeType.Normal);
		}

		if(mBoosterCount == 0)
			BoosterContainer.SetActive(false);

		// Normal levels hide the mode status row and move the boosters up to y = 170 to fill its
		// space.
		if(mData.Mode == LevelModeType.Normal)
		{
			LevelStatusContainer.SetActive(false);
			RectTransform lTransform = BoosterContainer.GetComponent<RectTransform>();
			lTransform.anchoredPosition = new Vector2(0.0f, 170.0f);
		}
		else
		{
			ImageLevelStatusIcon.sprite = ResourceManager.GetSprite("LevelMode_" + mData.Mode);
			TextLevelStatus.text = mData.Mode.ToString();
		}


		mObjectivesSet = true;
	}

	private void SetColors()
	{
		for(int i=0; i<ColoredGraphics.Count; i++)
		{
			ColoredGraphics[i].color = ColorUtils.LifeFocusButtonColor(mTheme);
		}

		for(int i=0; i<BannerFolds.Count; i++)
		{
			BannerFolds[i].color = ColorUtils.PreGameRearBannerColor(mTheme);
		}

		CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
		LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(mTheme);
		RightTassle.material = ColorUtils.ScoreBannerRightGradient(mTheme);

		Image i_main = MainContainer.GetComponent<Image>();
		i_main.material = ColorUtils.LargeDialogThemedGradient(mTheme);

		ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);
	}

	/// <summary>
	/// A saved score of 0 counts as not yet played: the theme icon shows and all stars are hidden.
	/// Otherwise the score is shown with group separators, and the first StarCount stars are shown.
	/// </summary>
	private void UpdateLevelScoreAndStars(int i_seq)
	{
		// Texts
		TextLevel.text = "Level " + i_seq;
		SaveLoadManager.SaveLoadFile slFile = SaveLoadManager.Instance.GetSaveLoadFile();
		LevelSaveData levelScore = SaveUtils.GetLevelSaveData(mData.ID);
		
		// Update Score
		if(levelScore.Score == 0)
		{
			ImageIconTheme.gameObject.SetActive(true);
			ImageIconTheme.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
			TextScore.gameObject.SetActive(false);
			ImageIconTheme.sprite = ResourceManager.GetSprite("Icon_" + GameUtils.GetNaturalThemeName(mTheme));
			
			for(int i=0; i<ImageStars.Length; i++)
			{
				ImageStars[i].gameObject.SetActive(false);
			}
		}
		else
		{
			ImageIconTheme.gameObject.SetActive(false);
			TextScore.gameObject.SetActive(true);
			LevelScoreContainer.SetActive(true);
			TextScore.text = string.Format("{0:n0}", levelScore.Score);
			int starCount = levelScore.StarCount;
			
			for(int i=0; i<ImageStars.Length; i++)
			{
				if(i < starCount)
				{
					ImageStars[i].gameObject.SetActive(true);
				}
				else
				{
					ImageStars[i].gameObject.SetActive(false);
				}
			}
		}
	}

	private void SetBoosters(int ultimateIndex)
	{
		// Clears any boosters chosen earlier and unlocks boosters this level has reached, before
		// the buttons are built.
		Game.Instance.PowerUps.ResetPregamePowerups();
		List<PowerUpType> powerUps = GameUtils.GetPreGamePowerUpList();
		List<PG_BoosterController> powerUpButtons = new List<PG_BoosterController>();

		TryUnlock(ultimateIndex);

		for(int i=0; i<powerUps.Count; i++)
		{
			// Skips boosters that are still locked and those the level's exclusion mask turns off.
			if(!Game.Instance.PowerUps.IsPowerupUnlocked(powerUps[i])) { continue; }
			if(ExcludeBooster(powerUps[i])) { continue; }

			PG_BoosterController pw = (PG_BoosterController)(DialogManager.Instance.AddModule(DialogType.PG_BoosterModule, this, BoosterContainer));
			if(pw != null)
			{
				powerUpButtons.Add(pw);
				pw.SetData(powerUps[i]);
			}
		}

		mBoosterCount = powerUpButtons.Count;
		if(mBoosterCount > 0)
		{
			BoosterContainer.SetActive(true);
		}

		float width = 120.0f;
		// Centres the row on 0 with 120-unit spacing. For example, three buttons give offset 240
		// and x positions -120, 0 and 120.
		float offset = width * (powerUpButtons.Count - 1); 
		for(int i=0; i<powerUpButtons.Count; i++)
		{
			powerUpButtons[i].SetPosition(new Vector2(width * i - (offset/2.0f), 0.0f));
		}
	}

	/// <summary>
	/// Each pre-game booster type is tested against its own bit in the level's ExcludeBoosters
	/// mask. Any other type is never excluded.
	/// </summary>
	private bool ExcludeBooster(PowerUpType i_type)
	{
		int Exclusion = mData.ExcludeBoosters;
		switch(i_type)
		{
		case PowerUpType.PGBomb: 		return (Exclusion & (int)BoosterBits.BOMB) != (int)BoosterBits.NONE;
		case PowerUpType.PGPurge: 		return (Exclusion & (int)BoosterBits.CHUTNEY) != (int)BoosterBits.NONE;
		case PowerUpType.PGLineClear: 	return (Exclusion & (int)BoosterBits.LINECLEAR) != (int)BoosterBits.NONE;
		case PowerUpType.PGStar: 		return (Exclusion & (int)BoosterBits.STAR) != (int)BoosterBits.NONE;
		}
		return false;
	}

	private void TryUnlock(int ultimateIndex)
	{
		List<PowerUpType> powerUps = GameUtils.GetPreGamePowerUpList();
		for(int i=0; i<powerUps.Count; i++)
		{
			if(!Game.Instance.PowerUps.IsPowerupUnlocked(powerUps[i]))
			{
				// The unlock threshold is looked up by the power-up's enum name. A threshold of 10
				// and a level order of 12 unlock it; a level order of 9 does not.
				int unlockAt = Game.Instance.Tuning.UnlockPowerUp.UnlockedAt[powerUps[i].ToString()];
				if(unlockAt <= ultimateIndex)
				{
					Game.Instance.PowerUps.UnlockPowerUp(powerUps[i]);
				}
			}
		}
	}

	public override void Entered()
	{
		base.Entered();

		ButtonPlay.interactable = true;
	}

	/// <summary>
	/// Returns a new list without None and CompletePhrase objectives. The source list is left
	/// unchanged.
	/// </summary>
	private List<ObjectiveData> FilterObjectives(List<ObjectiveData> objs)
	{
		List<ObjectiveData> objectives = new List<ObjectiveData>();

		for(int i=0; i<objs.Count; i++)
		{
			if(objs[i].Type == ObjectiveType.None
			   || objs[i].Type == ObjectiveType.CompletePhrase)
			   continue;

			objectives.Add(objs[i]);
		}

		return objectives;
	}

	public bool IsParentEntered()
	{
		return IsEntered;
	}

	private void HandleBackButton()
	{
		// Back closes this dialog only when neither the power-up store nor the purchase review
		// dialog is active.
		if(!DialogManager.Instance.IsActiveUI(DialogType.PowerUpStoreDialog) && !DialogManager.Instance.IsActiveUI(DialogType.PurchaseReviewDialog))
		{
			CloseWindow();
		}
	}
}
