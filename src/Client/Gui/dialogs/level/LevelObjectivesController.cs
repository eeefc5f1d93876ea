/*
 * Edits a level's objectives, move or time limit and star thresholds in the level editor, reading
 * from and writing back to LevelEditor.Instance.mThisLevel. Initialize loads the limits, star
 * goals and objective amounts, and Entered, once the slide-up ends, loads the three objective type
 * strings a single time and sets the dropdowns. Each objective setter rebuilds all three
 * per-objective sub-modules; before an old SpecialTileSettings module is removed, its spawn
 * settings are copied into the level's SpawnTiles. Exit calls SaveChanges, which writes
 * everything, including the live modules' settings, back to the level before the dialog slides
 * away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelObjectivesController : DialogController
{
	public GameObject AddedColorsPanel;
	public GameObject ActiveDropDown;
	public DropDownEnumListController Objective1DropDown;
	public DropDownEnumListController Objective2DropDown;
	public DropDownEnumListController Objective3DropDown;
	public GameObject ObjectiveOneControl;
	public GameObject ObjectiveTwoControl;
	public GameObject ObjectiveThreeControl;

	public int MovesLimit { get; set; }
	public int TimeLimit { get; set; }
	public int Star1Goal { get; set; }
	public int Star2Goal { get; set; }
	public int Star3Goal { get; set; }
	/// <summary>
	/// Assigning any of the three objective strings tears down and rebuilds all three sub-modules,
	/// so PopulateFields, which sets all three in turn, rebuilds them three times; the string
	/// "None" means the slot has no objective.
	/// </summary>
	public string ObjectiveOne { get { return mObjectiveOne; } set { mObjectiveOne = value; PopulateAllObjectiveControls(); } }
	public string ObjectiveTwo { get { return mObjectiveTwo; } set { mObjectiveTwo = value; PopulateAllObjectiveControls(); } }
	public string ObjectiveThree { get { return mObjectiveThree; } set { mObjectiveThree = value; PopulateAllObjectiveControls(); } }
	public int ObjectiveOneAmount { get; set; }
	public int ObjectiveTwoAmount { get; set; }
	public int ObjectiveThreeAmount { get; set; }
	public bool ObjectiveTwoVisible { get {return ObjectiveOne != "None";}}  
	public bool ObjectiveThreeVisible { get { return ObjectiveTwo != "None" || ObjectiveTwo != "None"; } }


	private int mStarRequirement;
	private List<ObjectiveData> ColorCollectGoals = new List<ObjectiveData>();
	private List<DebugColorItemController> ColorCollectItems = new List<DebugColorItemController>();
	private List<ObjectiveData> ItemCollectGoals = new List<ObjectiveData>();
	
	private Sprite Active;
	private Sprite Norm;

	/// <summary>
	/// Makes PopulateFields run only on the first Entered; later entries keep whatever the fields
	/// already hold.
	/// </summary>
	bool Populated = false;
	
	private string mObjectiveOne;
	private string mObjectiveTwo;
	private string mObjectiveThree;
	private DialogController mObjectiveOneControl;
	private DialogController mObjectiveTwoControl;
	private DialogController mObjectiveThreeControl;



	#region DialogController
	public override bool Initialize(string name)
	{		
		base.Initialize(name);
		Active = ResourceManager.GetSprite("Button_Debug_Active");
		Norm = ResourceManager.GetSprite("Button_Debug_Normal");
		// The dialog starts 600 units down, the same distance Enter slides it up and Exit slides
		// it back down.
		MoveBy(this.gameObject, new Vector3(0, -600, 0));

		// Runs here rather than in Entered, so the amounts already hold level values when the
		// objective setters in PopulateFields build modules from them.
		PopulateNumberSliders();
					
		return true;
	}

	public override void Enter()
	{
		base.Enter();
		SlideUp(this.gameObject, 600, 0.25f, Entered, 0, EaseType.EaseOutQuart);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		// Saving happens before the slide-down starts, whatever the value of terminate.
		SaveChanges();
		SlideDown(this.gameObject, 600, 0.25f, Exited, 0, EaseType.EaseOutQuad);
	}

	public override void Entered()
	{
		base.Entered();
		PopulateFields();
	}
	
	
	#endregion

	private void PopulateNumberSliders()
	{
		MovesLimit = LevelEditor.Instance.GetMoves();
		TimeLimit = LevelEditor.Instance.GetSeconds();
		Star1Goal =  LevelEditor.Instance.GetStarGoal(1);
		Star2Goal = LevelEditor.Instance.GetStarGoal(2);
		Star3Goal = LevelEditor.Instance.GetStarGoal(3);

		// Objectives may hold fewer than three entries; each missing slot gets amount 0, so with
		// two objectives ObjectiveThreeAmount becomes 0.
		if (LevelEditor.Instance.mThisLevel.Objectives.Count > 0)
		{
			ObjectiveOneAmount = LevelEditor.Instance.mThisLevel.Objectives[0].Amount;
		}
		else
		{
			ObjectiveOneAmount = 0;
		}

		if (LevelEditor.Instance.mThisLevel.Objectives.Count > 1)
		{
			ObjectiveTwoAmount = LevelEditor.Instance.mThisLevel.Objectives[1].Amount;
		}
		else
		{
			ObjectiveTwoAmount = 0;
		}

		if (LevelEditor.Instance.mThisLevel.Objectives.Count > 2)
		{
			ObjectiveThreeAmount = LevelEditor.Instance.mThisLevel.Objectives[2].Amount;
		}
		else
		{
			ObjectiveThreeAmount = 0;
		}
	}

	public void PopulateFields()
	{
		if (Populated) return;
		if (LevelEditor.Instance.mThisLevel.Objectives.Count > 0)
		{
			// The enum value's name is stored as text, the same form that
			// PopulateObjectiveControls and SaveChanges turn back into ObjectiveType with
			// ParseEnum.
			ObjectiveOne = LevelEditor.Instance.mThisLevel.Objectives[0].Type.ToString();
		}
		else
		{
			ObjectiveOne = "None";
		}
		if (LevelEditor.Instance.mThisLevel.Objectives.Count > 1)
		{
			ObjectiveTwo = LevelEditor.Instance.mThisLevel.Objectives[1].Type.ToString();
		}
		else
		{
			ObjectiveTwo = "None";
		}
		if (LevelEditor.Instance.mThisLevel.Objectives.Count > 2)
		{
			ObjectiveThree = LevelEditor.Instance.mThisLevel.Objectives[2].Type.ToString();
		}
		else
		{
			ObjectiveThree = "None";
		}
		// Dropdowns are set after the strings, so each shows the value just loaded from the level.
		Objective1DropDown.SetSelection(ObjectiveOne, ActiveDropDown);
		Objective2DropDown.SetSelection(ObjectiveTwo, ActiveDropDown);
		Objective3DropDown.SetSelection(ObjectiveThree, ActiveDropDown);

		// Adds one line item per entry in ColorCollectGoals, then lays them out in a column.
		for (int i = 0; i < ColorCollectGoals.Count; i++)
		{
			AddColorItem(ColorCollectGoals[i]);
		}
		DisplayColorCollectGoals();
		Populated = true;
	}

	private void PopulateAllObjectiveControls()
	{
		//tear down previous controls
		if (mObjectiveOneControl != null)
		{
			// Settings are copied into SpawnTiles before the module is removed, so edits made in
			// the old module survive the rebuild.
			SaveObjectiveControlSettings(mObjectiveOneControl);
			DialogManager.Instance.RemoveModule(mObjectiveOneControl, this);
			mObjectiveOneControl = null;
		}
		if (mObjectiveTwoControl != null)
		{
			SaveObjectiveControlSettings(mObjectiveTwoControl);
			DialogManager.Instance.RemoveModule(mObjectiveTwoControl, this);
			mObjectiveTwoControl = null;
		}
		if (mObjectiveThreeControl != null)
		{
			SaveObjectiveControlSettings(mObjectiveThreeControl);
			DialogManager.Instance.RemoveModule(mObjectiveThreeControl, this);
			mObjectiveThreeControl = null;
		}

		// Only slots not set to "None" get a module; PopulateObjectiveControls returns null for
		// types other than DropLetter and StrongDropLetter, so those slots keep a null field and
		// are skipped when saving.
		if (ObjectiveOne != "None")
		{
			mObjectiveOneControl = PopulateObjectiveControls(ObjectiveOne, ObjectiveOneAmount, ObjectiveOneControl);
		}
		if (ObjectiveTwo != "None")
		{
			mObjectiveTwoControl = PopulateObjectiveControls(ObjectiveTwo, ObjectiveTwoAmount, ObjectiveTwoControl);
		}
		if (ObjectiveThree != "None")
		{
			mObjectiveThreeControl = PopulateObjectiveControls(ObjectiveThree, ObjectiveThreeAmount, ObjectiveThreeControl);
		}
	}

	private DialogController PopulateObjectiveControls (string typeString, int amount, GameObject container)
	{
		ObjectiveType type = Utils.ParseEnum<ObjectiveType>(typeString, true);
		if (type == ObjectiveType.DropLetter || type == ObjectiveType.StrongDropLetter)
		{
			return CreateSpecialTileModule(type, container);
		}

		return null;
	}

	private void SaveObjectiveControlSettings(DialogController dc)
	{
		// Turns the module's current values into a SpawnData for its tile type and stores it in
		// the level.
		SpecialTileSettingsController stsc = (SpecialTileSettingsController)dc;
		if (stsc != null)
		{
			SpawnData data = new SpawnData(
				stsc.TileType,
				stsc.Active,
				stsc.Weight,
				stsc.Max,
				stsc.MaxAtOnce,
				stsc.GrossMovesInterval,
				0,
				stsc.GrossTilesInterval,
				stsc.NetTilesInterval,
				stsc.ObjectiveStopDrop);
			OverwriteSpawnData(data);

		}


	}

	/// <summary>
	/// Replaces the first SpawnTiles entry whose Type matches, or appends when none matches, so
	/// saving the same tile type twice updates one entry instead of adding a second.
	/// </summary>
	private void OverwriteSpawnData(SpawnData sd)
	{
		for (int i = 0; i < LevelEditor.Instance.mThisLevel.SpawnTiles.Count; i++)
		{
			if (LevelEditor.Instance.mThisLevel.SpawnTiles[i].Type == sd.Type)
			{
				LevelEditor.Instance.mThisLevel.SpawnTiles[i] = sd;
				return;
			}
		}
		//if it was not modified, the add a new one
		LevelEditor.Instance.mThisLevel.SpawnTiles.Add(sd);
	}

	private DialogController CreateSpecialTileModule (ObjectiveType type, GameObject container)
	{
		// An objective type with no tile mapping gets no module, and the caller stores null.
		GameTileType gtt = GameUtils.GetGameTileTypeFromObjectiveType(type);
		if (gtt == GameTileType.None)
		{
			return null;
		}

		SpecialTileSettingsController sps = (SpecialTileSettingsController)DialogManager.Instance.AddModule("SpecialTileSettings", this, container);
		GameObject go = sps.gameObject;
		RectTransform rect = go.GetComponent<RectTransform>();
		// Gives the module a fixed height of 90 inside its container.
		rect.sizeDelta = new Vector2(0, 90);
		sps.TileSprite = ResourceManager.GetSprite(GameUtils.GetSpriteNameForTileType(gtt));
		sps.TileType = gtt;

		SpawnData data = GameUtils.GetLevelEditorSpawnData(gtt);

		// With no stored spawn data for the tile, the module starts zeroed and inactive.
		if (data == null)
		{
			sps.Max = 0;
			sps.MaxAtOnce = 0;
			sps.GrossMovesInterval = 0;
			sps.GrossTilesInterval = 0;
			sps.NetTilesInterval = 0;
			sps.Weight = 0;
			sps.Active = false;
		}
		else
		{
			sps.Max = data.Max;
			sps.MaxAtOnce = data.MaxAtOnce;
			sps.GrossMovesInterval = data.GrossInterval;
			sps.GrossTilesInterval = data.GrossTileInterval;
			sps.NetTilesInterval = data.NetTileInterval;
			sps.Weight = data.Weight;
			sps.Active = data.Active;
		}



		return sps;
	}


	private void AddColorItem(ObjectiveData data)
	{
		DebugColorItemController item = (DebugColorItemController)DialogManager.Instance.AddModule("DebugColorLineItem", this, AddedColorsPanel);
		ColorCollectItems.Add(item);
		item.Data = data;

	}

	private void DisplayColorCollectGoals()
	{

		for (int i = 0; i < ColorCollectItems.Count; i++)
		{
			DebugColorItemController item = ColorCollectItems[i];
			GameObject go = item.gameObject;
			RectTransform rect = go.GetComponent<RectTransform>();
			// Rows are placed 25 units apart going down: index 0 at y 0, index 2 at y -50.
			rect.anchoredPosition = new Vector2(0, -25 * (i));
		}
	}

	/// <summary>
	/// Removes the item from both lists and from the dialog, then re-lays the rest so no gap is
	/// left.
	/// </summary>
	public void RemoveColorObjective(DebugColorItemController controller)
	{
		ColorCollectItems.Remove(controller);
		ColorCollectGoals.Remove(controller.Data);
		DialogManager.Instance.RemoveModule(controller, this);
		DisplayColorCollectGoals();
	}

	public void SaveChanges()
	{
		// These checks only log; the save goes ahead even with an amount of 0 or less.
		if (ObjectiveOne != "None" && ObjectiveOneAmount <= 0)
		{
			Logger.Log("Warning!!! - There is no amount set for objective #1!, 2", 0, LogTag.Default);
		}
		if (ObjectiveTwo != "None" && ObjectiveTwoAmount <= 0)
		{
			Logger.Log("Warning!!! - There is no amount set for objective #2!, 2", 0, LogTag.Default);
		}
		if (ObjectiveThree != "None" && ObjectiveThreeAmount <= 0)
		{
			Logger.Log("Warning!!! - There is no amount set for objective #3!, 2", 0, LogTag.Default);
		}


		List<ObjectiveData> newObjectives = new List<ObjectiveData>();
		// Three objectives are always written, one per slot, with slots set to "None" parsed like
		// the others and every entry given GameTileType.None.
		newObjectives.Add(new ObjectiveData(true, Utils.ParseEnum<ObjectiveType>(ObjectiveOne, true), ObjectiveOneAmount, GameTileType.None));
		newObjectives.Add(new ObjectiveData(true, Utils.ParseEnum<ObjectiveType>(ObjectiveTwo, true), ObjectiveTwoAmount, GameTileType.None));
		newObjectives.Add(new ObjectiveData(true, Utils.ParseEnum<ObjectiveType>(ObjectiveThree, true), ObjectiveThreeAmount, GameTileType.None));
		LevelEditor.Instance.mThisLevel.Objectives = newObjectives;

		// A positive move limit wins: for example MovesLimit 20 and TimeLimit 60 store Moves 20,
		// Seconds 0, and Speed mode falls back to Normal. A move limit of 0 or less stores the
		// time limit and sets Speed mode.
		if (MovesLimit > 0)
		{
			LevelEditor.Instance.mThisLevel.GamePlay.Moves = MovesLimit;
			LevelEditor.Instance.mThisLevel.GamePlay.Seconds = 0;
			if (LevelEditor.Instance.mThisLevel.Mode == LevelModeType.Speed)
			{
				LevelEditor.Instance.mThisLevel.Mode = LevelModeType.Normal;
			}
		}
		else
		{
			LevelEditor.Instance.mThisLevel.GamePlay.Moves = 0;
			LevelEditor.Instance.mThisLevel.GamePlay.Seconds = TimeLimit;
			LevelEditor.Instance.mThisLevel.Mode = LevelModeType.Speed;
		}

		List<int> starThresholds = new List<int>();
		// The leading 0 puts Star1Goal at index 1, Star2Goal at index 2 and Star3Goal at index 3.
		starThresholds.Add(0);
		starThresholds.Add(Star1Goal);
		starThresholds.Add(Star2Goal);
		starThresholds.Add(Star3Goal);
		LevelEditor.Instance.mThisLevel.StarGoals = starThresholds;
		
		// Live modules are saved last, so SpawnTiles ends up with their current values.
		if (mObjectiveOneControl != null)
		{
			SaveObjectiveControlSettings(mObjectiveOneControl);
		}

		if (mObjectiveTwoControl != null)
		{
			SaveObjectiveControlSettings(mObjectiveTwoControl);
		}
		if (mObjectiveThreeControl != null)
		{
			SaveObjectiveControlSettings(mObjectiveThreeControl);
		}
	}
}
