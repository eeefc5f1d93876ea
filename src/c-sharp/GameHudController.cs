/*
 * Drives the in-game HUD: a top and a bottom panel that slide in and out with the dialog's
 * transitions, plus power-up buttons and their lock icons. Initialize pushes both panels
 * off-screen and maps four power-up types to their buttons. Enter then unlocks any power-up whose
 * tuning threshold the current level order has reached, shows buttons or lock icons to match,
 * routes the back button to the pause logic and slides the panels in. Tutorial mode keeps the top
 * panel hidden, so Enter and Exit leave it alone. The read-only properties expose level and
 * inventory values as strings or flags, falling back to zero or false when no level is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameHudController : DialogController
{
    /// <summary>
    /// Lock overlays indexed by power-up enum value minus one, so entry 0 must belong to the type
    /// whose enum value is 1, as CheckPowerAtlevel relies on.
    /// </summary>
    public List<GameObject> LockedIcons = new List<GameObject>();
	
	public GameObject TopPanel;	
	public GameObject BotPanel;
	
    public GameObject PowerSwap;
    public GameObject PowerBreak;
    public GameObject PowerStar;
    public GameObject PowerDrag;
    public GameObject PowerGuess;
    public GameObject TopRight;
    private bool mEditorActive = false;
	
	private Vector3 mFillBackgroundLeftSide;
	private Vector3 mFillBackgroundRightSide;
	
	private bool mStartLevelOnEntered = false;
	private bool mTutorialMode = false; 	
	
    /// <summary>
    /// Filled by Initialize with four types; UsePowerUp ignores any type missing here, and
    /// CheckPowerupStates indexes all four directly.
    /// </summary>
    private Dictionary<PowerUpType, GameObject> PowerButtons = new Dictionary<PowerUpType, GameObject>();
   
    public bool GameOn
    {
        get
        {
            return Game.Instance.CurrentLevel != null;
        }
    }

    public Color FontColor
    {
        get
        {
            return Utils.PSDColor(255, 255, 255, 255);
        }
    }

    public Color EmptyColor
    {
        get
        {
            return Utils.PSDColor(105, 100, 80, 255);
        }
    }

    public string MovesRemaining
    {
        get
        {
            if (!GameOn)
            {
                return "0";
            }

            return Game.Instance.CurrentLevel.Goals.MovesRemaining.ToString();
        }
    }

    public string GameScore
    {
        get
        {
            if (!GameOn)
            {
                return "0";
            }

            return Game.Instance.CurrentLevel.CurrentScore.ToString();
        }
    }

    public bool OneStar
    {
        get
        {
            if (GameOn)
            {
                return Game.Instance.CurrentLevel.Goals.Star1Reached;
            }

            return false;
        }
    }

    public bool TwoStar
    {
        get
        {
            if (GameOn)
            {
                return Game.Instance.CurrentLevel.Goals.Star2Reached;
            }

            return false;
        }
    }

    public bool ThreeStar
    {
        get
        {
            if (GameOn)
            {
                return Game.Instance.CurrentLevel.Goals.Star3Reached;
            }

            return false;
        }
    }

    /// <summary>
    /// Position of the first-star goal along the bar, as a fraction of the three-star goal: goals
    /// of 1000 and 4000 give 0.25.
    /// </summary>
    public float Star1Pos
    {
        get
        {
            if (GameOn)
            {
                return (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(1) / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(3);
            }

            return 0f;
        }
    }

    public float Star2Pos
    {
        get
        {
            if (GameOn)
            {
                return (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(2) / (float)Game.Instance.CurrentLevel.Goals.GetStarGoal(3);
            }

            return 0.5f;
        }
    }

    public string PowerBreakLeft
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.PowerUpBreak).ToString();
        }
    }

    public string PowerSwapLeft
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.PowerUpSwap).ToString();
        }
    }

    public string PowerGuessLeft
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.PowerUpGuess).ToString();
        }
    }

    public string PowerStarLeft
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.PowerUpStar).ToString();
        }
    }
    public string PowerDragLeft
    {
        get
        {
            return Inventory.Instance.CountOf(RCRID.PowerUpDrag).ToString();
        }
    }
    public bool ShowEditor
    {
        get
        {
            return false;
        }
    }

	public void PlayDeActivate()
	{
		mStartLevelOnEntered = true;
	}
	
    /// <summary>
    /// Must run once per instance, because Dictionary.Add throws on a duplicate key and a second
    /// call would fail at the first power-up entry.
    /// </summary>
    public override bool Initialize(string name)
    {
        base.Initialize(name);

		// Moves the top panel up and the bottom panel down by 150 units scaled to the UI, so both
		// start hidden and Enter's slides bring them on screen.
		TopPanel.transform.Translate(new Vector3(0,150.0f,0) * DialogManager.Instance.UIScale);
		BotPanel.transform.Translate(new Vector3(0,-150.0f,0) * DialogManager.Instance.UIScale);
		
		mStartLevelOnEntered = false;
        
        PowerButtons.Add(PowerUpType.PowerBreak, PowerBreak);
        PowerButtons.Add(PowerUpType.PowerSwap, PowerSwap);
        PowerButtons.Add(PowerUpType.PowerStar, PowerStar);
        PowerButtons.Add(PowerUpType.PowerDrag, PowerDrag);
        

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();

    }

    public override void Enter()
    {
        base.Enter();
        // The level's global order decides which power-ups are unlocked, so CurrentLevel must be
        // set before Enter runs.
        int levelOrder = Game.Instance.GetUltimateLevelOrder(Game.Instance.CurrentLevel.Data.ID);
        CheckPowerupStates(levelOrder);
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);
		
		// A full slide is 150 units. If an exit slide is still running, the top panel's anchored y
		// is the distance left to return; interrupted at y = 60, both panels slide back 60 instead
		// of 150. Clearing IsExiting stops the exit from counting as in progress.
		float movePanelDistance = 150.0f;
		if(IsExiting)
		{
			movePanelDistance = TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsExiting = false;
		}
		
		if( !mTutorialMode )
		{
			SlideDown(TopPanel, movePanelDistance, 0.5f, null, 0.5f, EaseType.EaseOutQuint);
		}
		// Only the bottom slide passes Entered as its callback, so the dialog counts as entered
		// when that slide ends, even in tutorial mode when the top panel does not move.
		SlideUp(BotPanel, movePanelDistance, 0.5f, Entered, 0.5f, EaseType.EaseOutQuint);
		
    }
	
	public override void Entered()
	{
		if(mStartLevelOnEntered)
		{
			mStartLevelOnEntered = false;
		}
		
		base.Entered();
	}

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
        
		// Mirror of Enter: if entry is still running, the top panel has travelled only 150 minus
		// its current y, so at y = 40 both panels slide 110 back out.
		float movePanelDistance = 150.0f;
		if(IsEntering)
		{
			movePanelDistance = 150.0f - TopPanel.GetComponent<RectTransform>().anchoredPosition.y;
			IsEntering = false;
		}
		
		if( !mTutorialMode )
		{
			SlideUp(TopPanel, movePanelDistance, 0.35f, null, 0.0f, EaseType.EaseInQuart);
		}
		// Exited is called when the bottom slide completes.
		SlideDown(BotPanel, movePanelDistance, 0.35f, Exited, 0.0f, EaseType.EaseInQuart);
		
    }

    public override void Exited()
    {
        base.Exited();
    }

    public void HandleHelpButton()
    {
        InstructionController instructions = (InstructionController)DialogManager.Instance.Show("InstructionDialog");
        instructions.SetData(null);
    }

    /// <summary>
    /// Toggles the tile editor dialog, with mEditorActive recording whether this method last showed
    /// it.
    /// </summary>
    public void InGameTileEditor()
    {
        Logger.Log("In Game Tile Editor");
        if (mEditorActive)
        {
            DialogManager.Instance.Remove("InGameTileEditorDialog");
        }
        else
        {
            DialogManager.Instance.Show("InGameTileEditorDialog");
        }

        mEditorActive = !mEditorActive;
    }

    /// <summary>
    /// Pauses by showing PauseDialog and hiding both HUD dialogs. It returns without pausing during
    /// a panel transition, before level init completes, when a moves-mode level has no moves left,
    /// near the end of a speed level, or while a tutorial is active.
    /// </summary>
    public void HandlePauseButton()
    {
		if( IsExiting || IsEntering ) {
			return;
		}

        if (!Game.Instance.CurrentLevel.InitComplete)
        {
            //Not ready to pause
            return;
        }

        if (Game.Instance.CurrentLevel.Goals.MovesRemaining <= 0 &&
            Game.Instance.CurrentLevel.Data.Mode != LevelModeType.Speed)
        {
            //Not ready to pause.  Currently waiting for round match to resolve.
            return;
        }

        // In speed mode with a quarter second or less remaining, a tap resumes the level if its
        // state is not "Playing" and never opens the pause dialog.
        if (Game.Instance.CurrentLevel.Goals.TimeRemaining <= 0.25 && Game.Instance.CurrentLevel.Data.Mode == LevelModeType.Speed)
        {
            //Not ready to pause.  Currently waiting for possible "pending scores" to resolve
            if (Game.Instance.CurrentLevel.States.CurrentState != "Playing")
            {
                Game.Instance.CurrentLevel.Resume();
            }
            return;
        }

        if( Game.Instance.Tutorials.IsActive )
        {
            return;
        }
        DialogManager.Instance.Show("PauseDialog");
        DialogManager.Instance.Hide("GameHUD");
        DialogManager.Instance.Hide("GameInfoHUD");
    }
	
	/// <summary>
	/// While exiting, the exit slide is already moving the top panel up, so only the flag is set.
	/// Otherwise the panel is snapped to its shown position (y = 0) and slid 150 up out of view. A
	/// call while already in tutorial mode does nothing.
	/// </summary>
	public void StartTutorialMode()
	{
		if(IsExiting)
		{
			mTutorialMode = true;
		}
		else 
		{
			if(mTutorialMode)
			{
				return;
			}
			
			mTutorialMode = true;
			RectTransform panelRect = TopPanel.GetComponent<RectTransform>();
			panelRect.anchoredPosition = new Vector2(panelRect.anchoredPosition.x,0.0f);
			SlideUp(TopPanel, 150.0f, 0.35f, null, 0.0f, EaseType.EaseInQuart);
		}
	}
	
	/// <summary>
	/// Snaps the top panel to its hidden position (y = 150) and slides it back down after a 0.2 s
	/// delay; does nothing unless tutorial mode is on.
	/// </summary>
	public void EndTutorialMode()
	{
		if(!mTutorialMode)
		{
			return;
		}
		
		mTutorialMode = false;
		RectTransform panelRect = TopPanel.GetComponent<RectTransform>();
		panelRect.anchoredPosition = new Vector2(panelRect.anchoredPosition.x,150.0f);
		
		SlideDown(TopPanel, 150.0f, 0.5f, null, 0.2f, EaseType.EaseOutQuint);
	}

    /// <summary>
    /// Ignored while tile actions are pending. The string is parsed into a PowerUpType and handed
    /// to the power-up manager together with its button; PowerGuess, or any type not in
    /// PowerButtons, does nothing.
    /// </summary>
    public void UsePowerUp(string type)
    {
        if (Game.Instance.TileActions.HasPendingActions())
        {
            return;
        }

        PowerUpType powerType = Utils.ParseEnum<PowerUpType>(type, true);
        if (!PowerButtons.ContainsKey(powerType))
        {
            return;
        }
        Game.Instance.PowerUps.ActivatePowerUp(powerType, PowerButtons[powerType]);
    }

    /// <summary>
    /// Runs CheckPowerAtlevel for the four mapped types. If the manager then reports no in-game
    /// power-up unlocked, every button and every lock icon is hidden, so the power-up area shows
    /// nothing rather than four locks.
    /// </summary>
    private void CheckPowerupStates(int i_levelOrder)
    {
        PowerUpManager manager = Game.Instance.PowerUps;
        // load json data out for unlocking powerups tuning data
        PowerupTuningData data = Game.Instance.Tuning.UnlockPowerUp;
        CheckPowerAtlevel(data, manager, PowerUpType.PowerBreak, i_levelOrder); 

        CheckPowerAtlevel(data, manager, PowerUpType.PowerSwap, i_levelOrder); 
        
        CheckPowerAtlevel(data, manager, PowerUpType.PowerStar, i_levelOrder);
        
        CheckPowerAtlevel(data, manager, PowerUpType.PowerDrag, i_levelOrder);

        if (!Game.Instance.PowerUps.IsAnInGamePowerUpUnlocked)
        {
            PowerButtons[PowerUpType.PowerBreak].SetActive(false);
            PowerButtons[PowerUpType.PowerSwap].SetActive(false);
            PowerButtons[PowerUpType.PowerStar].SetActive(false);
            PowerButtons[PowerUpType.PowerDrag].SetActive(false);
            for (int i = 0; i < LockedIcons.Count; i++)
            {
                LockedIcons[i].SetActive(false);
            }
        }
     
    }
    /// <summary>
    /// A power-up not yet unlocked is unlocked once the level order reaches its threshold in
    /// data.UnlockedAt, keyed by the enum name. With a threshold of 5, level order 5 or later
    /// unlocks it, while level 4 hides the button and shows its lock. A type with no entry stays
    /// locked. Once unlocked, here or earlier, its button shows and its lock hides.
    /// </summary>
    private void CheckPowerAtlevel(PowerupTuningData data, PowerUpManager manager, PowerUpType type, int currentLevel)
    {
        if (!manager.IsPowerupUnlocked(type) )
        {
            if (data.UnlockedAt.ContainsKey(type.ToString()))
            {	
                int unlockLevelOrder = data.UnlockedAt[type.ToString()];
                if (currentLevel >= unlockLevelOrder )
                {
                    manager.UnlockPowerUp(type);
                }
                else
                {
                    PowerButtons[type].SetActive(false);
                    LockedIcons[(int)type-1].SetActive(true);

                    return;
                }

            }
            else
            {
                PowerButtons[type].SetActive(false);
                LockedIcons[(int)type-1].SetActive(true);

                return;
            }
        }

        PowerButtons[type].SetActive(true);
        LockedIcons[(int)type-1].SetActive(false);

    }

	/// <summary>
	/// The back button acts exactly like the pause button, guards included, and is listened to only
	/// between Enter and Exit.
	/// </summary>
	private void HandleBackButton()
	{
		HandlePauseButton();
	}
}
