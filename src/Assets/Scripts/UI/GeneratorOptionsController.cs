/*
 * Options dialog for a generator obstacle. SetTile copies the tile's color, reward type and amount
 * into bound properties and shows the first two in drop-downs, which open inside ActiveDropDown.
 * Save parses BreakColor back into a GameTileType, writes the reward fields to the tile, refreshes
 * its sprite and removes the dialog. Input is selected on Enter and deselected on Exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneratorOptionsController : DialogController
{
	public string BreakColor 	{ get; set; }
	public string RewardType 	{ get; set; }
    public int RewardAmount     { get; set; }
	
	public GameObject			ActiveDropDown;
	public DropDownListController	BreakColorDropDown;
	public DropDownListController	RewardTypeDropDown;

	private bool				mMakeLetter;

	private GeneratorObstacle	mTile;

	public GeneratorOptionsController()
	{

	}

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
		InputManager.Instance.InputSelect();
		Entered();
	}

	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate: terminate);
		InputManager.Instance.InputDeselect();
		Exited();
	}

	public override void Entered()
	{
		base.Entered();
	}

	public void SetTile(ObstacleTile tile)
	{
		// The cast throws InvalidCastException unless the tile is a GeneratorObstacle.
		mTile = (GeneratorObstacle)tile;
		BreakColor 	= mTile.Color.ToString();
		RewardType	= mTile.Reward;
        RewardAmount = mTile.RewardAmount;

		PopulateFields();
	}

	public void Save()
	{
		// BreakColor holds a GameTileType name, set from Color.ToString() or by the drop-down, and
		// is parsed back here.
		mTile.Color = Utils.ParseEnum<GameTileType>(this.BreakColor, true);
		mTile.Reward = RewardType;
        mTile.RewardAmount = RewardAmount;
        mTile.SetSprite();

		DialogManager.Instance.Remove("GeneratorOptionsDialog", null);
	}

	public void PopulateFields()
	{
		BreakColorDropDown.SetSelection(BreakColor, ActiveDropDown);
		// Passing ActiveDropDown lets each list open inside that object rather than under its own
		// button.
		RewardTypeDropDown.SetSelection(RewardType, ActiveDropDown);
	}
}
