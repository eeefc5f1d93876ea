using UnityEngine;

/// <summary>
/// The editor module for the drop settings of one special tile type (in BoardSettings and LevelObjectives): whether it
/// drops, its weight, how many in all and at once, the move and tile intervals, and whether the drop stops once the
/// objective is met.
/// </summary>
public class SpecialTileSettingsController : DialogController
{
	private Sprite mTileSprite;

	public Sprite TileSprite
	{
		get
		{
			return mTileSprite;
		}
		set
		{
			mTileSprite = value;
			UIBindings.Instance.Refresh("TileSprite");
		}
	}

	public Color TileColor
	{
		get
		{
			return Active ? Color.white : Color.grey;
		}
	}

	public int Weight { get; set; }
	public int Max { get; set; }
	public int MaxAtOnce { get; set; }
	public int GrossMovesInterval { get; set; }
	public int NetMovesInterval { get; set; }
	public int GrossTilesInterval { get; set; }
	public int NetTilesInterval { get; set; }

	public bool Active { get; set; }
	public bool ObjectiveStopDrop { get; set; }

	public GameTileType TileType { get; set; }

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

	public override void Exit(bool terminate = false)
	{
		base.Exit(terminate: terminate);
		Exited();
	}

	public void ToggleActive()
	{
		Active = !Active;
	}

	public void ToggleObjectiveStopDrop()
	{
		ObjectiveStopDrop = !ObjectiveStopDrop;
	}
}
