/*
 * Shows one chapter's level markers and a pool of unassigned levels as two stacked area modules,
 * and lets the user select, swap, place, unassign, copy, add and delete levels. After
 * BuildChapter, mAreas[0] is the chapter area and mAreas[1] is the unassigned area. Each editing
 * method scans both areas for a thumbnail's ID, changes the areas, and then calls RefreshAreas,
 * which re-stacks them and marks the work unsaved. SaveAreaData writes the shown chapter's level
 * IDs back into Game.Instance.LevelSequence. SaveChanges splits levels missing from that sequence
 * into a separate pack before writing the level data. A pair of tweens switches the side panel
 * between edit controls and auto-play controls.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterEditorController : DialogController 
{
	public GameObject ContentArea;
	public RectTransform ScrollView;
	public UnityEngine.UI.Image ScrollViewBackground;

    public GameObject AutoPlayButtons;
    public GameObject EditButtons;
    public RectTransform AutoPlayView;
    public RectTransform EditView;

    public int LevelsPerRow;
    public LevelThumbnailController CurrentSelectedLevel = null;
    public bool LevelSelected = false;
    bool ShowPillOnClose = false;
    public bool ShowingChapterJump = false;
    public int CurrentAreaIndex = 0;
    float mLevelHeight = 125f;
    public float LevelHeight
    {
        get { return mLevelHeight; }
    }
    public float RowPadding = 12f;

    bool mUnSaved = false;
    public bool Unsaved
    {
        get { return mUnSaved; }
        set { mUnSaved = value; }
    }


    public override bool Initialize(string name) 
	{
        base.Initialize(name);

        mUnSaved = Globals.UnsavedLevelEdits;

        // Both branches give 5, so LevelsPerRow is 5 for any screen ratio.
        LevelsPerRow = (Utils.ScreenRatio() < 0.6f) ? 5 : 5;

        // The factor 64 cancels in the ratio below, so wItem is the width that keeps the screen's
        // aspect at a height of 1136. For example, a world 10 wide and 17.75 high gives 1136/1136
        // × 640 = 640, and wSize is then 580 after the 60 margin.
        float pixelWidth = Utils.WorldWidth("UI") * 64.0f;
        float pixelHeight = Utils.WorldHeight("UI") * 64.0f;

        float wItem = (1136.0f / pixelHeight) * pixelWidth;
		float wSize = wItem - 60.0f;
		
		ScrollView.sizeDelta = new Vector2(wSize, 1136.000f);

        // The pill dialog is hidden while the editor is open, and Exit shows it again only if it
        // was visible here.
        if (DialogManager.Instance.IsActiveUI("InventoryPillDialog"))
        {
            DialogManager.Instance.Hide("InventoryPillDialog");
            ShowPillOnClose = true;
        }

        // This must run before Entered calls BuildChapter, because BuildUnassigned reads
        // mUnassigned.
        FindUnassigned();
        return true;
	}

	public override void Terminate() 
	{
        base.Terminate();
	}

	public override void Enter()
	{
        base.Enter();
        EditModeActive = true;
        // Entered, and with it the chapter build, runs 0.15 s after entering.
        Wait.For(0.15f, Entered);
	}

    public override void Entered()
	{
        base.Entered();

        // This reopens the chapter edited last. BuildChapter does nothing if that index is no
        // longer below the chapter count.
        BuildChapter(Globals.LastChapterEditorChapter);
        
	}

    public override void Exit(bool terminate)
	{
        base.Exit(terminate);

        // The shown chapter is written back to the sequence. The unsaved flag is kept in Globals
        // so the next Initialize picks it up again.
        SaveAreaData();
        Globals.UnsavedLevelEdits = Unsaved;

        Exited();

        if (ShowPillOnClose)
        {
            DialogManager.Instance.Show("InventoryPillDialog");
        }
	}

    /// <summary>
    /// This reads the live chapter list on every access, so deletions through it change
    /// Game.Instance.ChapterList itself.
    /// </summary>
    List<Chapter> mData { get { return Game.Instance.ChapterList; } }
    
	/// <summary>
	/// Holds the IDs of levels in LevelsList whose ID is absent from LevelSequence. FindUnassigned
	/// mirrors it into Game.Instance.UnassignedList.
	/// </summary>
	List<long> mUnassigned = new List<long>();
	List<ChapterAreaModuleController> mAreas = new List<ChapterAreaModuleController>();

    /// <summary>
    /// Finds the unassigned.
    /// </summary>
	public void FindUnassigned()
	{
		mUnassigned.Clear();

        Game.Instance.UnassignedList.Clear();
		// A level counts as unassigned when no LevelSequence entry holds its ID. Contains makes
		// this a scan of the whole sequence per level.
		for (int i = 0; i < Game.Instance.LevelsList.Count; i++)
		{
            if (!Game.Instance.LevelSequence.Contains(Game.Instance.LevelsList[i].ID))
			{
				mUnassigned.Add(Game.Instance.LevelsList[i].ID);
			}
		}

        Game.Instance.UnassignedList.AddRange(mUnassigned);
	}


	public void HandleLevelThumbnailSelect(LevelThumbnailController level)
	{
		// The previous highlight is cleared first, so at most one thumbnail is tinted as selected.
		this.HandleLevelThumbnailDeselect();

		level.Background.color = Utils.PSDColor(255, 236, 140);
		CurrentSelectedLevel = level;
		LevelSelected = true;
	}

	public void HandleLevelThumbnailDeselect()
	{
		if (CurrentSelectedLevel == null)
		{
			return;
		}

		CurrentSelectedLevel.Background.color = Utils.PSDColor(175, 175, 175);
		CurrentSelectedLevel = null;
		LevelSelected = false;
	}

	public void SetPlaceHolder(int levelIndex)
	{
		// Moves the selected level into slot levelIndex of the chapter area, mAreas[0]. If the
		// level was already in the chapter area, its old slot becomes a placeholder. Otherwise it
		// came from the pool, so it leaves mUnassigned and its pool slot is removed.
		if (CurrentSelectedLevel == null)
		{
			Logger.Log("Cannot Perform Swap. No level currently selected.", LogSeverity.ERROR);
			return;
		}

		if (CurrentSelectedLevel.MarkerType != ChapterMarkerType.LEVEL)
		{
			Logger.Log("Place Holders can only be set to Level Types.", LogSeverity.WARNING);
			return;
		}

		ChapterAreaModuleController topArea = null;
		ChapterAreaModuleController bottomArea = mAreas[0];

		int markerIndex = 0;
		int holderIndex = levelIndex;

		// When an ID appears in more than one slot, the last match found wins.
		for (int i = 0; i < mAreas.Count; i++)
		{
			for (int m = 0; m < mAreas[i].MarkerThumbnails.Count; m++)
			{
				if (mAreas[i].MarkerThumbnails[m].Data.ID == CurrentSelectedLevel.Data.ID)
				{
					topArea = mAreas[i];
					markerIndex = m;
				}
			}
		}

		if (topArea == bottomArea)
		{
			topArea.CreatePlaceHolderAt(markerIndex);
			bottomArea.SetLevel(CurrentSelectedLevel, holderIndex);
		}
		else
		{
			mUnassigned.Remove(CurrentSelectedLevel.Data.ID);
            topArea.RemoveLevelAt(markerIndex);
			bottomArea.SetLevel(CurrentSelectedLevel, holderIndex);
		}

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	public void UnassignLevel(LevelThumbnailController level)
	{
		// Levels already in the pool are left alone. Any other level is appended to the pool area,
		// and its old slot becomes a placeholder.
		if (IsUnassigned(level.Data.ID))
		{
			return;
		}

        ChapterAreaModuleController topArea = null;
		int markerIndex = 0;

		for (int i = 0; i < mAreas.Count; i++)
		{
			for (int m = 0; m < mAreas[i].MarkerThumbnails.Count; m++)
			{
				if (mAreas[i].MarkerThumbnails[m].Data.ID == level.Data.ID)
				{
                    topArea = mAreas[i];
					markerIndex = m;
				}
			}
		}

		mUnassigned.Add(level.Data.ID);
        mAreas[1].AddLevel(level);
        topArea.CreatePlaceHolderAt(markerIndex);

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	public void DestroyLevel(LevelThumbnailController level)
	{
        // A slot in the chapter area becomes a placeholder, while a pool slot is removed outright.
        ChapterAreaModuleController topArea = null;
		int markerIndex = 0;

		for (int i = 0; i < mAreas.Count; i++)
		{
			for (int m = 0; m < mAreas[i].MarkerThumbnails.Count; m++)
			{
				if (mAreas[i].MarkerThumbnails[m].Data.ID == level.Data.ID)
				{
                    topArea = mAreas[i];
					markerIndex = m;
				}
			}
		}

        long targetID = level.Id;

        if (topArea == mAreas[0])
        {
            topArea.CreatePlaceHolderAt(markerIndex);
        }
        else
        {
            topArea.RemoveLevelAt(markerIndex);
        }

        DialogManager.Instance.RemoveModule(level, topArea);

        // The first matching sequence entry is set to 0 rather than removed. This keeps the
        // sequence length and the start indices of later chapters unchanged. DeleteChapter treats
        // an Id of 0 as an empty slot.
        for (int i = 0; i < Game.Instance.LevelSequence.Count; i++)
        {
            if (Game.Instance.LevelSequence[i] == targetID)
            {
                Game.Instance.LevelSequence[i] = 0;
                break;
            }
        }

        for (int i = 0; i < Game.Instance.LevelsList.Count; i++)
        {
            if (Game.Instance.LevelsList[i].ID == targetID)
            {
                Game.Instance.LevelsList.RemoveAt(i);
                break;
            }
        }

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	public void SwapWithSelected(LevelThumbnailController level)
	{
		// Exchanges the positions of level and the selected level, across areas or within one
		// area.
		if (CurrentSelectedLevel == null)
		{
			Logger.Log("Cannot Perform Swap. No level currently selected.", LogSeverity.WARNING);
			return;
		}

		ChapterAreaModuleController topArea = null;
		ChapterAreaModuleController botArea = null;

		int topIndex = 0;
		int botIndex = 0;

		for (int i = 0; i < mAreas.Count; i++)
		{
			for (int m = 0; m < mAreas[i].MarkerThumbnails.Count; m++)
			{
				// Because of the else-if, passing the selected level itself sets only topArea. The
				// null check below then stops the swap with a warning.
				if (mAreas[i].MarkerThumbnails[m].Data.ID == level.Data.ID)
				{
					topArea = mAreas[i];
					topIndex = m;
				}
                else if (mAreas[i].MarkerThumbnails[m].Data.ID == CurrentSelectedLevel.Data.ID)
				{
					botArea = mAreas[i];
					botIndex = m;
				}
			}
		}

		if (topArea == null || botArea == null)
		{
			Logger.Log("Cannot find levels to swap.", LogSeverity.WARNING);
			return;
		}

		// Within one area both branches remove the higher index first and insert the lower first,
		// so neither index goes stale. For slots 2 and 5: remove 5, remove 2, insert the selected
		// level at 2, then insert level at 5.
		if (topArea == botArea && topIndex < botIndex)
		{
			botArea.RemoveLevelAt(botIndex);
			topArea.RemoveLevelAt(topIndex);
			topArea.InsertLevelAt(CurrentSelectedLevel, topIndex);
			botArea.InsertLevelAt(level, botIndex);
		}
		else
		{
			topArea.RemoveLevelAt(topIndex);
			botArea.RemoveLevelAt(botIndex);
			botArea.InsertLevelAt(level, botIndex);
			topArea.InsertLevelAt(CurrentSelectedLevel, topIndex);
		}

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	public bool IsUnassigned(long id)
	{
		return mUnassigned.Contains(id);
	}

	void SaveAreaData()
	{
		// Only the area whose ChapterIndex equals CurrentAreaIndex is written. Its LEVEL-type
		// thumbnails replace the chapter's LevelCount entries starting at StartLevelIndex, and
		// other marker types are skipped. For example, with start 20, count 15 and 14 levels
		// shown, entries 20–34 are replaced by 14 IDs and the sequence shrinks by one.
		for (int i = 0; i < mAreas.Count; i++)
		{			
			if(mAreas[i].ChapterIndex != CurrentAreaIndex)
			{
				continue;
			}

			Chapter chapterDataMarkersData = Game.Instance.Progress.Chapters[CurrentAreaIndex];

			int startIndex = chapterDataMarkersData.StartLevelIndex;
		
			int currentMarkers = chapterDataMarkersData.LevelCount;

			List<long> levelIDs = new List<long>();

			for (int m = 0; m < mAreas[i].MarkerThumbnails.Count; m++)
			{
				LevelThumbnailController thumb = mAreas[i].MarkerThumbnails[m];
				
				if (thumb.MarkerType == ChapterMarkerType.LEVEL)
				{
					levelIDs.Add(mAreas[i].MarkerThumbnails[m].Id);
				}
			}

			Game.Instance.LevelSequence.RemoveRange(startIndex, currentMarkers);
			Game.Instance.LevelSequence.InsertRange(startIndex, levelIDs);
		}

        Game.Instance.Progress.ReloadLevels();
	}

	void BuildChapter(int index)
	{
		// An index at or past the chapter count leaves the current view untouched.
		if(mData.Count <= index)
		{
			return;
		}

		this.TearDownExistingAreas();
		
		this.CurrentAreaIndex = index;

		float baseHeight = 0.0f;

		ChapterAreaModuleController area = (ChapterAreaModuleController)DialogManager.Instance.AddModule("ChapterAreaModule", this, ContentArea);
		mAreas.Add(area);
		// BuildSection returns the height used. The pool area starts 100 below that, and another
		// 200 is added at the bottom as padding for the scroll content.
		baseHeight += area.BuildSection(index, mData[index], LevelsPerRow, baseHeight);

        ChapterAreaModuleController mapmarkers = (ChapterAreaModuleController)DialogManager.Instance.AddModule("ChapterAreaModule", this, ContentArea);
		mAreas.Add(mapmarkers);
        baseHeight += mapmarkers.BuildUnassigned(mUnassigned, LevelsPerRow, baseHeight + 100.0f);

		baseHeight += 200;

		RectTransform contentArea = ContentArea.GetComponent<RectTransform>();

		// The content size is only set when something was laid out.
		if (baseHeight > 1)
		{
			contentArea.sizeDelta = new Vector2(0, baseHeight);
		}

        Globals.LastChapterEditorChapter = index;

        area.UpdateAutoPlayerLabels();
	}

	void TearDownExistingAreas()
	{
		for (int i = 0; i < mAreas.Count; i++)
		{
			DialogManager.Instance.RemoveModule(mAreas[i], this);
		}

		mAreas.Clear();
	}

	void RefreshAreas()
	{
		// Re-stacks the areas with a 100 gap after each and adds 200 to the content height. For
		// areas 800 and 300 high, baseHeight goes 0 → 900 → 1300, and the content becomes 1500.
		// Every editing path ends here, so this is where edits get flagged unsaved.
		float baseHeight = 0.0f;

		for (int i = 0; i < mAreas.Count; i++)
		{
			mAreas[i].RefreshArea();
			float amountAdded = mAreas[i].SetSizeAndPosition(mAreas[i].MarkerThumbnails.Count, baseHeight);
			baseHeight += amountAdded + 100.0f;
		}

		RectTransform contentArea = ContentArea.GetComponent<RectTransform>();

		if (baseHeight > 1)
		{
			contentArea.sizeDelta = new Vector2(0, baseHeight + 200);
		}

        mUnSaved = true;
    }

	public void Close() 
	{
        // The jump dialog is removed along with the editor so it is not left open on its own.
        if (ShowingChapterJump)
        {
            DialogManager.Instance.Remove("ChapterJumpDialog");
        }

		DialogManager.Instance.Remove("ChapterEditorDialog");
		Signal.Send(SigType.RefreshMapScene);
    }

	public void FilterView()
    {
        Logger.Log("Filter View Is Curerntly Not Functional", LogSeverity.ERROR);
    }

    public void AddLevel()
    {
        // Creates a 9×9 default level with a fresh ID and Width × Width normal tiles (81), then
        // places it in the pool area, mAreas[1]. BuildChapter must therefore have run first.
        Logger.Log("Add Level", LogSeverity.DEBUG);

        LevelData newLevel = GetDefaultLevel();

        newLevel.ID = Game.Instance.AssignNewLevelID();
        newLevel.Grid.Clear();

        for (int i = 0; i < newLevel.Width * newLevel.Width; i++)
        {
            newLevel.Grid.Add(new GameTileData (BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true, 
                                                string.Empty, false));
        }

        this.mUnassigned.Add(newLevel.ID);

        Game.Instance.LevelsList.Add(newLevel);
        
        this.mAreas[1].AddLevel(newLevel.ID);

        this.RefreshAreas();
    }


    /// <summary>
    /// Gets the default level.
    /// </summary>
    /// <returns>The default level.</returns>
    public LevelData GetDefaultLevel()
    {
        // The ID starts at 0, and callers replace it. Each tile colour gets a spawn entry of
        // weight 10, active except for Pink. The level gets 25 moves and star goals 0, 10000,
        // 20000 and 30000.
        LevelData newLevel = new LevelData();
        newLevel.InitializeLists();
        
        newLevel.ID = 0;
        newLevel.Name = "New";
        
        newLevel.Height = 9;
        newLevel.Width = 9;
       
        newLevel.SpawnTiles = new List<SpawnData>();
        
        for (int i = 0; i < Game.Instance.Tiles.GetColors.Count; i++)
        {
            SpawnData newTile = new SpawnData ();
            newTile.Type = Game.Instance.Tiles.GetColors[i].Type;
            newTile.Weight = 10;
            
            if (newTile.Type == GameTileType.Pink)
            {
                newTile.Active = false;
            }
            else
            {
                newTile.Active = true;
            }

            newLevel.SpawnTiles.Add(newTile);
        }
        
        newLevel.GamePlay = new GamePlayData();
        newLevel.GamePlay.Moves = 25;
        newLevel.GamePlay.Mode = GamePlayMode.Moves;

        newLevel.StarGoals = new List<int>();
        newLevel.StarGoals.Add(0);
        newLevel.StarGoals.Add(10000);
        newLevel.StarGoals.Add(20000);
        newLevel.StarGoals.Add(30000);

        newLevel.GamePlay.ColorLetterUseableChance = 75;
        newLevel.GamePlay.ColorLetterMaxAtOnce = 3;
        newLevel.GamePlay.ColorLetterGrossMovesInterval = 2;
        newLevel.GamePlay.ColorLetterNetMovesInterval = 1;
        newLevel.GamePlay.ColorLetterNetTileInterval = 2;
        newLevel.GamePlay.ColorLetterGrossTileInterval = 4;
        newLevel.GamePlay.ColorLetterLifeSpan = 3;

        return newLevel;
    }

    public void CopyLevelToUnassigned(LevelData level)
    {
        Logger.Log("Copy Level", LogSeverity.DEBUG);

        // A JSON write/read round trip builds new objects, so the copy shares no lists with the
        // source. Only serialized members carry over.
        string newData = Pathfinding.Serialization.JsonFx.JsonWriter.Serialize(level);
        LevelData newLevel = Pathfinding.Serialization.JsonFx.JsonReader.Deserialize<LevelData>(newData);

        newLevel.ID = Game.Instance.AssignNewLevelID();
        newLevel.Name = "COPY:" + level.Name;
       
        this.mUnassigned.Add(newLevel.ID);
        Game.Instance.LevelsList.Add(newLevel);
        this.mAreas[1].AddLevel(newLevel.ID);
       
        this.RefreshAreas();
    }

	public void AddChapter()
    {
        Logger.Log("Filter Chapter View");
        // The current area is saved first so the info dialog sees current data. The new chapter's
        // index is Areas.Count.
        SaveAreaData();
        EditChapterInfoController dialog = (EditChapterInfoController)DialogManager.Instance.Show("EditChapterInfoDialog");
		dialog.PopulateFields(Game.Instance.Areas.Count);
    }

    public void AddUnassigned()
    {
        // Levels from the pack stored under Globals.UnassignedTag are merged into FullLevelsData,
        // skipping IDs already present. The pool is then recomputed and the view rebuilt.
        LevelsPackData unassignedLevels = DataManager.Instance.GetData<LevelsPackData>(DataType.LevelsPack, Globals.UnassignedTag);

        if (unassignedLevels != null)
        {
            for (int i = 0; i < unassignedLevels.LevelsList.Count; i++)
            {
                LevelData unassignedLevel = unassignedLevels.LevelsList[i];

                if (!Game.Instance.FullLevelsData.LevelsList.Exists(l => l.ID == unassignedLevel.ID))
                {
                    Game.Instance.FullLevelsData.LevelsList.Add(unassignedLevel);
                }
            }
        }

        this.FindUnassigned();
        this.BuildChapter(Globals.LastChapterEditorChapter);
    }

	public void DeleteChapter()
    {
		// Refuses to delete the only chapter, or any chapter that still has a LEVEL marker with a
		// nonzero Id.
		if(mData.Count == 1)
		{
			Logger.Log("Could not Delete Chapter. You cannot remove the only existing Chapter!", LogSeverity.WARNING);
			return;
		}

		int levels = 0;
		
		for(int i = 0; i < mData[CurrentAreaIndex].Markers.Count; i++)
		{
            if (mData[CurrentAreaIndex].Markers[i].Type == ChapterMarkerType.LEVEL)
            {
                if(mData[CurrentAreaIndex].Markers[i].Id != 0)
                {
                    levels++;
                }
            }
		}
		
		if(levels > 0)
		{
			Logger.Log("Could not Delete Chapter. Remove All Levels First!", LogSeverity.WARNING);
			return;
		}

        this.ForceDeleteChapter();
        mUnSaved = true;
    }

    public void ForceDeleteChapter()
    {
        // ChapterList and Areas are removed at the same index so they stay aligned. The view then
        // falls back to chapter 0.
        mData.RemoveAt(CurrentAreaIndex);
        Game.Instance.Areas.RemoveAt(CurrentAreaIndex);
        this.BuildChapter(0);
    }

	public void EditChapterInfo()
    {
        Logger.Log("Filter Chapter View");
        // Saving before the dialog opens lets ChapterEditSetUp read up-to-date chapter data.
        SaveAreaData();
        DialogManager.Instance.SetUpAndShowDialog<EditChapterInfoController>("EditChapterInfoDialog", ChapterEditSetUp);
    }

	public void GoToChapter() 
	{
        Logger.Log("Go To Chapter");

        // Toggles the jump dialog, with ShowingChapterJump tracking whether it is open.
        if (!ShowingChapterJump)
        {
            DialogManager.Instance.Show("ChapterJumpDialog");
            ShowingChapterJump = true;
        }
        else
        {
            DialogManager.Instance.Remove("ChapterJumpDialog");
            ShowingChapterJump = false;
        }
    }

    public void SaveChanges()
	{
        LevelsPackData packed = new LevelsPackData();

        this.SaveAreaData();

        // individualSave is always true, so the block below always runs.
        bool individualSave = true;

        /// Bit of a disconnect in the format of Chapters data vs 
        /// the level sequence objective. This collects one massive list
        /// of all the levelData, then by saving, this will actually
        /// strip out only those which should be reserved...
        if (individualSave)
        {
            packed.Version = Game.Instance.FullLevelsData.Version;

            // The loop runs backwards so RemoveAt does not skip the entry that follows each
            // removed one.
            for (int i = Game.Instance.LevelsList.Count - 1; i >= 0; i--)
            {
                if (!Game.Instance.LevelSequence.Contains(Game.Instance.LevelsList[i].ID))
                {
                    packed.LevelsList.Add(Game.Instance.LevelsList[i]);
                    Game.Instance.LevelsList.RemoveAt(i);
                }
            }

            //Save Dev Unassigned
            DataManager.Instance.SerializeAndSaveNewVersion(DataType.LevelsPack, packed, Globals.UnassignedTag);

            DataManager.Instance.SaveUnversionedDataForConversionEditor(DataType.LevelsPack, packed, Globals.UnassignedTag);

            //Save and Overwrite Normal
            DataManager.Instance.SerializeAndSaveNewVersion(DataType.Levels, Game.Instance.FullLevelsData, "c");

            ///New levels need to be updated as Client...
            DataManager.Instance.SaveUnversionedDataForConversionEditor(DataType.Levels, Game.Instance.FullLevelsData, "x");

            // Pooled levels go back into LevelsList after the first Levels saves, so the editor
            // keeps them in memory.
            Game.Instance.LevelsList.AddRange(packed.LevelsList);

            //Save Clients Immediately Also
            DataManager.Instance.SaveUnversionedDataForConversionEditor(DataType.Levels, Game.Instance.FullLevelsData, "x");

            //Save Property Directory Format
            DataManager.Instance.SerializeAndSaveNewVersion(DataType.Levels, Game.Instance.FullLevelsData, "FULL");
        }

		mUnSaved = false;
	}

    /// <summary>
    /// This is true while the edit panel is active and false in auto-play mode. It is set true on
    /// Enter, and the mode switches flip it only when their tween sequence completes.
    /// </summary>
    public bool EditModeActive = false;

    public void AutoPlayerMode()
    {
        Logger.Log("Enter Auto Player Mode", LogSeverity.DEBUG, LogTag.Dialogs);

        if (!EditModeActive)
        {
            return;
        }
        
        // The edit view shrinks over 0.3 s, then the button sets swap, then the auto-play view
        // grows over 0.3 s. Only at the end does the flag clear and editor add mode turn on.
        TweenSequence tweenTime = Tween.CreateSequence("ShowAutoPlayMode", this.gameObject);
        
        tweenTime.AddClip(Tween.OnUpdate(HideEditControls, 0.3f).SetOnComplete(()=>
        {
             EditButtons.SetActive(false);
             AutoPlayButtons.SetActive(true);
        }));
        
        tweenTime.AddClip(Tween.OnUpdate(ShowAutoPlayControls, 0.3f));

        tweenTime.SetOnComplete(()=>
        {
            EditModeActive = false;
            AutoPlayerManager.Instance.SetEditorAddMode(true);

            for (int i = 0; i < mAreas.Count; i++)
            {
                mAreas[i].UpdateAutoPlayerLabels();
            }
        });

        tweenTime.Play();
    }
    
    public void EditMode()
    {
        Logger.Log("Enter Edit Mode", LogSeverity.DEBUG, LogTag.Dialogs);
        
        if (EditModeActive)
        {
            return;
        }

        // Add mode is turned off at once, before the tween, whereas the flag is set only when the
        // tween ends.
        AutoPlayerManager.Instance.SetEditorAddMode(false);

        TweenSequence tweenTime = Tween.CreateSequence("ShowEditMode", this.gameObject);
        
        tweenTime.AddClip(Tween.OnUpdate(HideAutoPlayControls, 0.3f).SetOnComplete(()=>
        {
            EditButtons.SetActive(true);
            AutoPlayButtons.SetActive(false);
        }));
       
        tweenTime.AddClip(Tween.OnUpdate(ShowEditControls, 0.3f));

        tweenTime.SetOnComplete(()=>
        {
            EditModeActive = true;
        
            for (int i = 0; i < mAreas.Count; i++)
            {
                mAreas[i].UpdateAutoPlayerLabels();
            }
        });

        tweenTime.Play();
    }

    public void AutoPlayerClearQueue()
    {
        AutoPlayerManager.Instance.ClearPlayQueue();

        for (int i = 0; i < mAreas.Count; i++)
        {
            mAreas[i].UpdateAutoPlayerLabels();
        }
    }
    
    public void AutoPlayerPlayBatch()
    {
        // Auto-play actions only act outside edit mode. PlayBatch closes this dialog first.
        if (EditModeActive)
        {
            return;
        }
        
        Logger.Log("Play Batch", LogSeverity.DEBUG, LogTag.Dialogs);
        
        DialogManager.Instance.Remove("ChapterEditorDialog");
        AutoPlayerManager.Instance.PlayBatch();
    }
    
    public void AutoPlayerImportBatch()
    {
        if (EditModeActive)
        {
            return;
        }

        Logger.Log("Import Batch", LogSeverity.DEBUG, LogTag.Dialogs);
    }
    
    public void AutoPlayerViewSumary()
    {
        if (EditModeActive)
        {
            return;
        }
        
        Logger.Log("View Summary", LogSeverity.DEBUG, LogTag.Dialogs);
    }
    
    public void AutoPlayerSetPlayCounts()
    {
        if (EditModeActive)
        {
            return;
        }

        Logger.Log("Set Play Counts", LogSeverity.DEBUG, LogTag.Dialogs);
        
        DialogManager.Instance.SetUpAndShowDialog<EditChapterInfoController>("EditChapterInfoDialog", PlayCountSetUp);
    }

    public void UpdateAllPlayCounts()
    {
        for (int i = 0; i < mAreas.Count; i++)
        {
            mAreas[i].UpdateAutoPlayCounts();
        }
    }
    
    void PlayCountSetUp(EditChapterInfoController ctrl)
    {
        ctrl.SetWindowType(ChapterEditorWindowTypes.AutoPlayCounts);
    }
    
    void ChapterEditSetUp(EditChapterInfoController ctrl)
    {
        ctrl.SetWindowType(ChapterEditorWindowTypes.ChapterEdit);
        ctrl.PopulateFields(CurrentAreaIndex, Game.Instance.Areas[CurrentAreaIndex]);
    }
    
    void HideEditControls(float val)
    {
        // The width stays 50. For a val running from 0 to 1, the height goes between 80 and 400;
        // at val 0.5 it is 240. Hide uses 1 - val, so the same progress shrinks the view.
        EditView.sizeDelta = new Vector2(50.0f, 80.0f + (320.0f * (1.0f - val)));
    }
    
    void ShowAutoPlayControls(float val)
    {
        AutoPlayView.sizeDelta = new Vector2(50.0f, 80.0f + (320.0f * val));
    }
    
    void ShowEditControls(float val)
    {
        EditView.sizeDelta = new Vector2(50.0f, 80.0f + (320.0f * val));
    }
    
    void HideAutoPlayControls(float val)
    {
        AutoPlayView.sizeDelta = new Vector2(50.0f, 80.0f + (320.0f * (1.0f - val)));
    }

    public void JumpToChapter(int index)
    {
        // The jump dialog is removed by its button's Select, so the flag is cleared here. The
        // current chapter is saved before another is built.
        ShowingChapterJump = false;
        Logger.Log("Jump to Chapter " + index, LogSeverity.NORMAL);
        SaveAreaData();
        this.BuildChapter(index);
    }

    public void SetLastChapter(int last)
    {
        mUnSaved = true;

        Game.Instance.LastChapter = last;
        // Assumes the jump dialog is open, since only its buttons call this.
        ChapterJumpController dialog = (ChapterJumpController)(DialogManager.Instance.GetDialog("ChapterJumpDialog"));
        dialog.SetLastChapter(last);
    }

	/// <summary>
	/// Refreshes the chapter information.
	/// </summary>
    public void RefreshChapterInfo()
    {
        mUnSaved = true;
        // Recomputes the pool, reloads progress levels, and rebuilds the current chapter so edited
        // chapter info shows.
        FindUnassigned();
        Game.Instance.Progress.ReloadLevels();
        this.BuildChapter(this.CurrentAreaIndex);
    }
}
