using System.Collections.Generic;

/// <summary>
/// Keeps the level's controlled drops: one ControlledDropItem for each special tile that the level drops in with its
/// own limits and intervals (the level's spawn settings that are neither dispensers nor plain colors), and the letters
/// on color tiles. It keeps their counts as tiles leave the board and moves are made, and switches the letter drops to
/// the hint phase once the quote can be solved.
/// </summary>
public class ControlledDropItemManager
{
	private const int kUnlimited = 127;			// The most that the Max field of SpawnData holds (7 bits).

	private LevelData mData;
	private List<ControlledDropItem> mItems = new List<ControlledDropItem>();

	/// <summary>
	/// True once the quote can be solved: letters then only land on color tiles, drawn from the quote.
	/// </summary>
	public bool HintPhaseActive { get; set; }

	/// <summary>
	/// The drop owed to the player after too many moves without it (None when none is owed): the next drop evaluation
	/// gives it.
	/// </summary>
	public GameTileType MercyTile { get; set; }

	public List<ControlledDropItem> Items
	{
		get { return mItems; }
	}

	public void Initialize(LevelData level)
	{
		mData = level;
		HintPhaseActive = false;
		MercyTile = GameTileType.None;
		mItems.Clear();
		for (int i = 0; i < level.SpawnTiles.Count; i++)
		{
			SpawnData data = level.SpawnTiles[i];
			// Dispensers are handled by Dispenser, inactive settings are ignored, and plain colors
			// are not controlled.
			if (data.IsDispenser || !data.Active || Game.Instance.Tiles.IsColor(data.Type))
			{
				continue;
			}
			mItems.Add(new ControlledDropItem(data));
		}

		// Until the quote can be solved, the letters on color tiles drop by the level's letter spawn settings.
		GamePlayData play = level.GamePlay;
		if (play.LetterSpawnActive)
		{
			// This item is typed ColorLetter. RemoveTile matches it against any color tile with a
			// letter, not by tile type.
			mItems.Add(new ControlledDropItem(new SpawnData(GameTileType.ColorLetter, true, 0, play.LetterSpawnMaxTotal,
				play.LetterSpawnMaxAtOnce, play.LetterSpawnGrossMovesInterval, play.LetterSpawnNetMovesInterval,
				play.LetterSpawnGrossTileInterval, play.LetterSpawnNetTileInterval, false)));
		}
	}

	/// <summary>
	/// The drop item for a tile type, or null.
	/// </summary>
	public ControlledDropItem GetItem(GameTileType type)
	{
		for (int i = 0; i < mItems.Count; i++)
		{
			// Returns the first match. There is at most one ColorLetter item, because
			// HandleActivateSolve removes the old one before adding.
			if (mItems[i].Data.Type == type)
			{
				return mItems[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Starts the counts from the tiles that the level places on the board.
	/// </summary>
	public void SetInitialCounts()
	{
		for (int i = 0; i < mItems.Count; i++)
		{
			// Cleared first, so the counts are rebuilt rather than added to.
			mItems[i].Clear();
			mItems[i].CountExisting();
		}
	}

	/// <summary>
	/// A tile leaves the board: it no longer counts against its drop's limit.
	/// </summary>
	public void RemoveTile(GameTile tile)
	{
		for (int i = 0; i < mItems.Count; i++)
		{
			ControlledDropItem item = mItems[i];
			if (item.Data.Type == GameTileType.ColorLetter)
			{
				if (tile.IsColorTile && tile.Letter != LetterType.None)
				{
					item.ItemRemoved(1);
				}
			}
			else if (tile.Type == item.Data.Type)
			{
				item.ItemRemoved(1);
			}
		}
	}

	public void HandleMove()
	{
		for (int i = 0; i < mItems.Count; i++)
		{
			mItems[i].HandleMove();
		}
	}

	/// <summary>
	/// An objective was met: the drops that count for it stop if their settings say so.
	/// </summary>
	public void ObjectiveMet(ObjectiveType type)
	{
		for (int i = 0; i < mItems.Count; i++)
		{
			if (GameUtils.GetObjectiveTypeFromGameTile(mItems[i].Data.Type) == type)
			{
				mItems[i].ObjectiveMet();
			}
		}
	}

	/// <summary>
	/// The quote can be solved: the hint phase starts, and the letters on color tiles drop by the level's color letter
	/// settings from now on, when the level drops them.
	/// </summary>
	public void HandleActivateSolve()
	{
		HintPhaseActive = true;
		if (!mData.GamePlay.ColorLetterDrop)
		{
			// When no letter item exists, GetItem gives null and List.Remove does nothing.
			mItems.Remove(GetItem(GameTileType.ColorLetter));
			return;
		}
		GamePlayData play = mData.GamePlay;
		// No total limit in the hint phase. Only the color letter intervals and the at-once limit
		// apply.
		SpawnData data = new SpawnData(GameTileType.ColorLetter, true, 0, kUnlimited, play.ColorLetterMaxAtOnce,
			play.ColorLetterGrossMovesInterval, play.ColorLetterNetMovesInterval,
			play.ColorLetterGrossTileInterval, play.ColorLetterNetTileInterval, false);
		ControlledDropItem letters = new ControlledDropItem(data);
		// Counted before the swap, so the new item starts with the letters already on the board.
		letters.CountExisting();

		ControlledDropItem old = GetItem(GameTileType.ColorLetter);
		if (old != null)
		{
			mItems.Remove(old);
		}
		mItems.Add(letters);
	}
}
