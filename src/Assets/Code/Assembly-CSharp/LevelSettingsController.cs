/*
 * Edits the settings of the level held in LevelEditor.Instance.mThisLevel from a sliding dialog.
 * Initialize copies the numeric color-letter values and the booster-exclusion bitmask into the
 * controls, then parks the dialog 960 units below the screen. Enter slides it up, and once it has
 * arrived PopulateFields fills the name, mode, board size and drop-letter state a single time.
 * Edits stay in this controller's properties until SaveChanges writes them all back; Exit calls
 * it, and so does a change of board size before the grid is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using JsonFx.Json;

public class LevelSettingsController : DialogController {
    public Toggle[] ToggleExcludeBoosters;

    public DropDownListController LevelModeDropDown;
    public GameObject ActiveDropDown;

	bool Populated = false;

    bool mUseSpawnLetters = false;
    bool mUseItems = false;
    bool mUseStrongItems = false;
    bool mTravelUsableOnly = false;

    bool mUseDropLetters = false;
    bool mColorLetterusableOnly = false;

    int mBoardDimensions = 0;

    public string LevelName { get; set; }
    public string LevelMode { get; set; }
    /// <summary>
    /// The stored dimension maps to a label: 9 reads as the odd 9x9 board, and any other value as
    /// even 8x8. The setter only acts when it really switches between 8 and 9, and it updates the
    /// dimension before ResizeBoard, so the rebuilt grid and the saved width both use the new size.
    /// </summary>
    public string BoardSize { 
        get { 
            return (mBoardDimensions == 9) ? "Odd - 9x9" : "Even - 8x8";
        }
        set {
            if(value.Contains("Odd") && (mBoardDimensions == 8)) {
                mBoardDimensions = 9;

                ResizeBoard();
            }
            else if(value.Contains("Even") && (mBoardDimensions == 9)) {
                mBoardDimensions = 8;

                ResizeBoard();
            }
        }
    }

    public int ColorLetterMaxAtOnce { get; set; }
    public int ColorLetterUseableChance { get; set; }
    public int ColorLetterNetTileInterval { get; set; }
    public int ColorLetterGrossTileInterval { get; set; }
    public int ColorLetterNetMovesInterval { get; set; }
    public int ColorLetterGrossMovesInterval { get; set; }
    public int ColorLetterSolveDistribution { get; set; }

    public bool UseSpawnLetters { 
        get { 
            return mUseSpawnLetters; 
        }
        set {
            mUseSpawnLetters = value;

            // After storing the value, the binding named after this property is refreshed so that
            // bound controls show the new value.
            UIBindings.Instance.Refresh("UseSpawnLetters");
        }
    }
    public bool UseDropLetters { 
        get { 
            return mUseDropLetters; 
        }
        set {
            mUseDropLetters = value;

            UIBindings.Instance.Refresh("UseDropLetters");
        }
    }
    public bool ColorLetterUsableOnly { 
        get { 
            return mColorLetterusableOnly; 
        }
        set {
            mColorLetterusableOnly = value;

            UIBindings.Instance.Refresh("ColorLetterUsableOnly");
        }
    }

	public override bool Initialize(string name) {
		base.Initialize (name);

        PopulateNumberSliders();
        SetExcludeBoosters();

        // Move off screen
        MoveBy(this.gameObject, new Vector3(0f, -960f, 0f));

		return true;
	}
	
	public override void Terminate() {
		base.Terminate ();
	}

	public override void Enter() {
		base.Enter ();
				
		// Slide In
		SlideUp(this.gameObject, 960f, 0.25f, Entered, 0f, EaseType.EaseOutQuart);

		InputManager.Instance.InputSelect();
    }

    public override void Entered() {
        base.Entered();

		// Populate Field
		PopulateFields();
	}

    public void PopulateNumberSliders() {
        ColorLetterMaxAtOnce = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterMaxAtOnce;
        ColorLetterUseableChance = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterUseableChance;
        // The dialog's solve-distribution value is read from, and saved to, the level's
        // ColorLetterLifeSpan field.
        ColorLetterSolveDistribution = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterLifeSpan;
        ColorLetterNetTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetTileInterval;
        ColorLetterGrossTileInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossTileInterval;
        ColorLetterNetMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetMovesInterval;
        ColorLetterGrossMovesInterval = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossMovesInterval;
    }

    public void PopulateFields() {
		// Only the first arrival loads values from the level; later entries keep the values
		// already edited in this dialog.
		if(Populated) {
			return;
		}

		LevelName = LevelEditor.Instance.mThisLevel.Name;
		Signal.Send<string, string>(SigType.SetInputField, "LevelName", LevelEditor.Instance.mThisLevel.Name);

		LevelMode = LevelEditor.Instance.mThisLevel.Mode.ToString();

        // On the first population mBoardDimensions is still 0, so the BoardSize setter matches
        // neither branch and the level's grid is not rebuilt. The width is then copied in
        // directly.
        BoardSize = (LevelEditor.Instance.mThisLevel.Width == 9) ? "Odd - 9x9" : "Even - 8x8";
        mBoardDimensions = LevelEditor.Instance.mThisLevel.Width;

        LevelModeDropDown.SetSelection(LevelMode, ActiveDropDown);

        UseDropLetters = LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterDrop;

		Populated = true;
	}

	public override void Exit(bool terminate) {
		base.Exit (terminate);

        // Saving before the slide-out means that leaving the dialog always writes the edits back
        // into the level.
        SaveChanges();

		InputManager.Instance.InputDeselect();

		SlideDown(this.gameObject, 960f, 0.25f, Exited, 0f, EaseType.EaseOutQuad);
	}

    public void UseTravelingToggle() {
        if(UseSpawnLetters == true) {
            UseSpawnLetters = false;
        }
        else {
            UseSpawnLetters = true;
        }
    }

    public void ColorLetterUsableOnlyToggle() {
        ColorLetterUsableOnly = !ColorLetterUsableOnly;
    }

    public void UseDropLettersToggle() {
        if(mUseDropLetters == true) {
            UseDropLetters = false;
        }
        else {
            UseDropLetters = true;
        }
    }

    /// <summary>
    /// Saves the current settings, including the new dimension, then replaces the grid with
    /// dimension-squared default Normal tiles (64 for 8x8, 81 for 9x9) and redraws the editor
    /// board. Any earlier tile layout is lost.
    /// </summary>
    void ResizeBoard() {
        // save existing settings
        SaveChanges();

        // Clear old grid
        LevelEditor.Instance.mThisLevel.Grid.Clear();

        // Create new grid
        for(int i = 0; i < (mBoardDimensions * mBoardDimensions); i++) {
            LevelEditor.Instance.mThisLevel.Grid.Add(new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true, string.Empty, false));
        }

        Game.Instance.ShowBoardForEditor(LevelEditor.Instance.mThisLevel);
    }

    public void SaveChanges() {
        LevelEditor.Instance.mThisLevel.Name = LevelName;
        LevelEditor.Instance.mThisLevel.Mode = Utils.ParseEnum<LevelModeType>(LevelMode, true);
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterMaxAtOnce = ColorLetterMaxAtOnce;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterUseableChance = ColorLetterUseableChance;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterLifeSpan = ColorLetterSolveDistribution;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetTileInterval = ColorLetterNetTileInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossTileInterval = ColorLetterGrossTileInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterNetMovesInterval = ColorLetterNetMovesInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterGrossMovesInterval = ColorLetterGrossMovesInterval;
        LevelEditor.Instance.mThisLevel.GamePlay.ColorLetterDrop = mUseDropLetters;
        // Width and Height both take the single dimension, so the boards are always square.
        LevelEditor.Instance.mThisLevel.Width = mBoardDimensions;
        LevelEditor.Instance.mThisLevel.Height = mBoardDimensions;
        LevelEditor.Instance.mThisLevel.ExcludeBoosters = ExludeBoosterValue();
    }

    /// <summary>
    /// Toggle i is turned on exactly when bit i of the level's ExcludeBoosters mask is set. For
    /// example, a mask of 5 (binary 101) turns on toggles 0 and 2.
    /// </summary>
    void SetExcludeBoosters() {
        int flag = LevelEditor.Instance.mThisLevel.ExcludeBoosters;
        for(int i = 0; i < ToggleExcludeBoosters.Length; i++) {
            if((flag & (1 << i)) != 0) {
                ToggleExcludeBoosters[i].isOn = true;
            }
            else {
                ToggleExcludeBoosters[i].isOn = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds the mask from the first four toggles, one bit each; with toggles 1 and 3 on the
    /// result is 2 | 8 = 10. At least four toggles must be assigned.
    /// </summary>
    int ExludeBoosterValue() {
        int amt = 0;

        if(ToggleExcludeBoosters[0].isOn) {
            amt = 1;
        }
        if(ToggleExcludeBoosters[1].isOn) {
            amt |= 2;
        }
        if(ToggleExcludeBoosters[2].isOn) {
            amt |= 4;
        }
        if(ToggleExcludeBoosters[3].isOn) {
            amt |= 8;
        }

        return amt;
    }
}
