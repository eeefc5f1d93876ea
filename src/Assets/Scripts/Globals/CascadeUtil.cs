using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How the board refills: after tiles are removed, the tiles above the holes fall down, tiles slide down diagonally into
/// holes that nothing can fall into, and new tiles come in at the top of the spawner columns and out of the dispensers.
/// Then the board is evaluated: new matches are processed (which cascades again), else the board has settled.
/// </summary>
public static class CascadeUtil
{
	/// <summary>
	/// The swaps started and not yet resolved; the board does not settle while there are some.
	/// </summary>
	public static int SwapsInProgress = 0;

	/// <summary>
	/// The time a tile takes to move one square along a propagation path.
	/// </summary>
	public static float PropogateStepTime = 0.08f;

	private static bool mCascadeInProgress = false;
	private static bool mCascadeRequested = false;
	private static bool mLitePass = false;
	private static bool mLiteRequested = true;

	// Called when the board settles (CascadeTiles) or when a lite cascade has dropped its tiles (CascadeLite).
	private static List<System.Action> mSettleActions = new List<System.Action>();
	private static List<System.Action> mLiteActions = new List<System.Action>();

	// The tiles moving in the current pass; they are locked while they move.
	private static List<GameTile> mMovingTiles = new List<GameTile>();

	/// <summary>
	/// True while tiles are falling.
	/// </summary>
	public static bool CascadeInProgress
	{
		get { return mCascadeInProgress; }
	}

	/// <summary>
	/// Starts over for a new level.
	/// </summary>
	public static void ResetCascade()
	{
		SwapsInProgress = 0;
		mCascadeInProgress = false;
		mCascadeRequested = false;
		mLitePass = false;
		mLiteRequested = true;
		mSettleActions.Clear();
		mLiteActions.Clear();
		mMovingTiles.Clear();
	}

	/// <summary>
	/// Drops and refills the board, then evaluates it: matches are processed, else the board settles and endAction is
	/// called.
	/// </summary>
	public static void CascadeTiles(System.Action endAction = null)
	{
		if (endAction != null)
		{
			mSettleActions.Add(endAction);
		}
		RequestCascade(false);
	}

	/// <summary>
	/// Drops and refills the board without evaluating it; endAction is called when the tiles have landed (the board
	/// settles when there is none).
	/// </summary>
	public static void CascadeLite(System.Action endAction = null)
	{
		if (endAction != null)
		{
			mLiteActions.Add(endAction);
		}
		RequestCascade(true);
	}

	private static void RequestCascade(bool lite)
	{
		if (mCascadeInProgress)
		{
			// Run again once the tiles in the air have landed.
			mCascadeRequested = true;
			mLiteRequested = mLiteRequested && lite;
			return;
		}
		mLitePass = lite;
		RunCascade();
	}

	private static void RunCascade()
	{
		Level level = Game.Instance.CurrentLevel;
		if (level == null || !level.Board.IsBoardSet)
		{
			CallActions(mLiteActions);
			CallActions(mSettleActions);
			return;
		}

		mCascadeInProgress = true;
		mCascadeRequested = false;
		mLiteRequested = true;

		List<BaseAction> drops = BuildDrops();
		Logger.Log("Cascade: " + drops.Count + " tiles moving", 1, LogTag.Cascade);
		if (drops.Count == 0)
		{
			EndCascadePass();
			return;
		}

		ActionGroup group = Game.Instance.TileActions.CreateGroup("Cascade");
		ActionSet set = group.AddActionSet();
		for (int i = 0; i < drops.Count; i++)
		{
			set.AddAction(drops[i]);
		}
		group.AddCallback(EndCascadePass);
		group.Play();
	}

	private static void EndCascadePass()
	{
		for (int i = 0; i < mMovingTiles.Count; i++)
		{
			if (mMovingTiles[i] != null)
			{
				mMovingTiles[i].Unlock();
			}
		}
		mMovingTiles.Clear();
		mCascadeInProgress = false;

		if (Game.Instance.CurrentLevel == null)
		{
			return;
		}

		if (mCascadeRequested)
		{
			mLitePass = mLiteRequested;
			RunCascade();
			return;
		}

		if (mLitePass)
		{
			mLitePass = false;
			if (mLiteActions.Count > 0)
			{
				CallActions(mLiteActions);
			}
			else
			{
				Settle();
			}
			return;
		}

		if (mLiteActions.Count > 0)
		{
			CallActions(mLiteActions);
		}

		if (Globals.Board.HandleItemSinks())
		{
			return;
		}

		if (GridEvaluator.EvaluateGrid())
		{
			Globals.Board.ProcessMatches();
			return;
		}

		if (SwapsInProgress > 0 || Globals.Board.ActiveChains > 0)
		{
			// A swap or a chain is still playing; it cascades again when it ends.
			return;
		}

		Settle();
	}

	private static void Settle()
	{
		Logger.Log("Board Settled", 1, LogTag.Cascade);
		Game.Instance.PriorityHandleBoardSettled();
		CallActions(mSettleActions);
	}

	private static void CallActions(List<System.Action> actions)
	{
		List<System.Action> toCall = new List<System.Action>(actions);
		actions.Clear();
		for (int i = 0; i < toCall.Count; i++)
		{
			toCall[i]();
		}
	}

	#region Drops
	// A tile on its way in the cascade: a tile of the board, or a new one from a spawner column or a dispenser.
	private class Faller
	{
		public GameTile Tile;
		public int SpawnColumn = -1;
		public int SpawnOrder;
		public Dispenser Spawn;
		public List<int> Path = new List<int>();
		public int FirstStep = -1;
		public bool Diagonal;
	}

	private const int kFixed = -2;
	private const int kEmpty = -1;

	/// <summary>
	/// Works out where every tile goes, moves the tiles on the grid, makes the new tiles and returns the actions that
	/// show it.
	/// </summary>
	private static List<BaseAction> BuildDrops()
	{
		Grid grid = Globals.Grid;
		int width = grid.Width;
		int size = grid.Size;

		// A square is open when tiles can move through it and rest on it: on the board, and no obstacle that fills or
		// holds it. Each open square is empty, holds a faller, or holds a tile that cannot move (locked or trapped).
		bool[] open = new bool[size];
		int[] occupant = new int[size];
		List<Faller> fallers = new List<Faller>();
		for (int i = 0; i < size; i++)
		{
			ObstacleTile obstacle = grid.GetObstacleTileAt(i);
			open[i] = grid.IsOnBoard(i) && (obstacle == null || (!obstacle.Intrusive && !obstacle.Trap));
			GameTile tile = grid.GetGameTileAt(i);
			if (!open[i] || (tile != null && (tile.Locked || tile.Trapped)))
			{
				occupant[i] = kFixed;
			}
			else if (tile != null)
			{
				Faller f = new Faller();
				f.Tile = tile;
				f.Path.Add(i);
				occupant[i] = fallers.Count;
				fallers.Add(f);
			}
			else
			{
				occupant[i] = kEmpty;
			}
		}

		// The top square of each spawner column.
		NewSpawnerData spawners = Globals.Level.Spawners;
		List<int> spawnTops = new List<int>();
		for (int col = 0; col < width; col++)
		{
			if (spawners != null && !spawners.IsSpawnerAt(col))
			{
				continue;
			}
			List<int> column = grid.GetIndicesAtCol(col);
			for (int j = 0; j < column.Count; j++)
			{
				if (grid.IsOnBoard(column[j]))
				{
					spawnTops.Add(column[j]);
					break;
				}
			}
		}
		List<Dispenser> dispensers = new List<Dispenser>();
		if (Globals.Level.Dispensers != null)
		{
			dispensers.AddRange(Globals.Level.Dispensers.Dispensers);
		}
		Dictionary<int, int> spawnedInColumn = new Dictionary<int, int>();

		// The squares new tiles come into.
		List<int> sources = new List<int>(spawnTops);
		for (int i = 0; i < dispensers.Count; i++)
		{
			sources.Add(grid.GetIndexRelativeTo(dispensers[i].Index, Direction.down));
		}

		// One square a step: falls first, then new tiles; a diagonal slide only when nothing falls.
		int step = 0;
		bool changed = true;
		while (changed && step < size * 4)
		{
			changed = false;
			List<int> movedThisStep = new List<int>();

			for (int i = size - 1; i >= 0; i--)
			{
				int f = occupant[i];
				if (f < 0 || movedThisStep.Contains(f))
				{
					continue;
				}
				int below = grid.GetIndexRelativeTo(i, Direction.down);
				if (below >= 0 && open[below] && occupant[below] == kEmpty)
				{
					MoveFaller(fallers[f], occupant, i, below, step);
					movedThisStep.Add(f);
					changed = true;
				}
			}

			for (int i = 0; i < spawnTops.Count; i++)
			{
				int top = spawnTops[i];
				if (!open[top] || occupant[top] != kEmpty)
				{
					continue;
				}
				int col = grid.GetColOfIndex(top);
				int count;
				spawnedInColumn.TryGetValue(col, out count);
				count++;
				spawnedInColumn[col] = count;

				Faller f = new Faller();
				f.SpawnColumn = col;
				f.SpawnOrder = count;
				f.Path.Add(top);
				f.FirstStep = step;
				occupant[top] = fallers.Count;
				fallers.Add(f);
				changed = true;
			}

			for (int i = 0; i < dispensers.Count; i++)
			{
				int below = grid.GetIndexRelativeTo(dispensers[i].Index, Direction.down);
				if (below < 0 || !open[below] || occupant[below] != kEmpty)
				{
					continue;
				}
				Faller f = new Faller();
				f.Spawn = dispensers[i];
				f.Path.Add(below);
				f.FirstStep = step;
				occupant[below] = fallers.Count;
				fallers.Add(f);
				changed = true;
			}

			if (!changed)
			{
				changed = SlideOne(grid, open, occupant, fallers, sources, step);
			}
			step++;
		}

		return MakeDropActions(grid, fallers, dispensers);
	}

	private static void MoveFaller(Faller f, int[] occupant, int from, int to, int step)
	{
		occupant[to] = occupant[from];
		occupant[from] = kEmpty;
		f.Path.Add(to);
		if (f.FirstStep < 0)
		{
			f.FirstStep = step;
		}
	}

	/// <summary>
	/// Slides one tile down diagonally into an empty square that nothing can fall into from above.
	/// </summary>
	private static bool SlideOne(Grid grid, bool[] open, int[] occupant, List<Faller> fallers, List<int> sources, int step)
	{
		for (int i = grid.Size - 1; i >= 0; i--)
		{
			int f = occupant[i];
			if (f < 0)
			{
				continue;
			}
			for (int side = -1; side <= 1; side += 2)
			{
				int target = grid.GetIndexRelativeTo(i, new Direction(side, 1));
				if (target < 0 || !open[target] || occupant[target] != kEmpty)
				{
					continue;
				}
				if (IsFedFromAbove(grid, open, occupant, sources, target))
				{
					continue;
				}
				fallers[f].Diagonal = true;
				MoveFaller(fallers[f], occupant, i, target, step);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when a tile will fall into the square: up the column through empty squares there is a tile that falls or a
	/// square new tiles come into.
	/// </summary>
	private static bool IsFedFromAbove(Grid grid, bool[] open, int[] occupant, List<int> sources, int index)
	{
		if (sources.Contains(index))
		{
			return true;
		}
		int up = grid.GetIndexRelativeTo(index, Direction.up);
		while (up >= 0 && open[up])
		{
			if (occupant[up] >= 0)
			{
				return true;
			}
			if (occupant[up] == kFixed)
			{
				return false;
			}
			if (sources.Contains(up))
			{
				return true;
			}
			up = grid.GetIndexRelativeTo(up, Direction.up);
		}
		return false;
	}

	private static List<BaseAction> MakeDropActions(Grid grid, List<Faller> fallers, List<Dispenser> dispensers)
	{
		List<BaseAction> actions = new List<BaseAction>();
		List<Faller> moved = new List<Faller>();
		List<DropData> movedDrops = new List<DropData>();
		List<PropogateData> movedPaths = new List<PropogateData>();

		// The tiles of the board that move: their drop data is read from the grid before it changes.
		for (int i = 0; i < fallers.Count; i++)
		{
			Faller f = fallers[i];
			if (f.Tile == null || f.Path.Count < 2)
			{
				continue;
			}
			int start = f.Path[0];
			int end = f.Path[f.Path.Count - 1];
			moved.Add(f);
			if (f.Diagonal)
			{
				PropogateData data = new PropogateData(grid.GetDirectionAt(start), grid.GetDirectionAt(f.Path[1]));
				for (int p = 2; p < f.Path.Count; p++)
				{
					data.PropoPath.Add(grid.GetDirectionAt(f.Path[p]));
				}
				data.Index = end;
				data.TileType = f.Tile.Type;
				data.PropoStepStart = f.FirstStep;
				movedPaths.Add(data);
				movedDrops.Add(null);
			}
			else
			{
				movedDrops.Add(new DropData(start, grid.GetRowOfIndex(end) - grid.GetRowOfIndex(start)));
				movedPaths.Add(null);
			}
		}
		for (int i = 0; i < moved.Count; i++)
		{
			grid.LiftTile(moved[i].Path[0]);
		}
		for (int i = 0; i < moved.Count; i++)
		{
			GameTile tile = moved[i].Tile;
			grid.AddTile(tile, moved[i].Path[moved[i].Path.Count - 1]);
			tile.Lock();
			mMovingTiles.Add(tile);
			if (movedDrops[i] != null)
			{
				TileCascadeAction action = new TileCascadeAction(tile, movedDrops[i], 0f, false, null);
				tile.CurrentCascadeAction = action;
				actions.Add(action);
			}
			else
			{
				actions.Add(new PropogateAction(tile, movedPaths[i]));
			}
		}

		// The new tiles from the spawner columns.
		int newCount = 0;
		for (int i = 0; i < fallers.Count; i++)
		{
			if (fallers[i].SpawnColumn >= 0)
			{
				newCount++;
			}
		}
		List<GameTileType> newTypes = SelectNewTileTypes(newCount, true);
		int next = 0;
		for (int i = 0; i < fallers.Count; i++)
		{
			Faller f = fallers[i];
			if (f.SpawnColumn < 0)
			{
				continue;
			}
			int end = f.Path[f.Path.Count - 1];
			GameTile tile = CreateNewTile(newTypes[next++], end);
			DropData data = new DropData(end, 0);
			data.Start = new Direction(f.SpawnColumn, grid.GetRowOfIndex(f.Path[0]) - f.SpawnOrder);
			data.FallDist = data.End.y - data.Start.y;
			actions.Add(MakeNewTileAction(tile, data, f.SpawnOrder - 1));
		}

		// The new tiles out of the dispensers, in the order they come out of each.
		for (int d = 0; d < dispensers.Count; d++)
		{
			int total = 0;
			for (int i = 0; i < fallers.Count; i++)
			{
				if (fallers[i].Spawn == dispensers[d])
				{
					total++;
				}
			}
			int order = 0;
			for (int i = 0; i < fallers.Count; i++)
			{
				Faller f = fallers[i];
				if (f.Spawn != dispensers[d])
				{
					continue;
				}
				int end = f.Path[f.Path.Count - 1];
				int fall = grid.GetRowOfIndex(end) - dispensers[d].CreationPos.y;
				DropData data = new DropData(dispensers[d], fall, total);
				GameTileType type = data.DropTileType;
				if (type == GameTileType.None)
				{
					type = SelectNewTileTypes(1, true)[0];
				}
				GameTile tile = CreateNewTile(type, data.Index);
				tile.SetOpacity(0f);
				actions.Add(MakeNewTileAction(tile, data, order));
				order++;
			}
		}
		return actions;
	}

	/// <summary>
	/// Makes a new tile on the board. A colour letter drop is a colour tile given a letter; the letter items are given
	/// their letters.
	/// </summary>
	private static GameTile CreateNewTile(GameTileType type, int index)
	{
		bool colorLetter = type == GameTileType.ColorLetter;
		if (colorLetter)
		{
			type = SelectNewTileTypes(1, false)[0];
		}
		GameTile tile = Globals.Board.CreateTileOnGrid(type, index, Game.Instance.Tiles.GetDefaultBoost(type));

		LetterTileManager letters = Globals.Level.LetterManager;
		if (letters != null)
		{
			if (colorLetter)
			{
				letters.AssignLetterToTile(tile, DistributionListType.Fill);
			}
			else if (type == GameTileType.Item)
			{
				letters.AssignLetterToTile(tile, DistributionListType.Drop);
			}
			else if (type == GameTileType.ItemStrong)
			{
				letters.AssignLetterToTile(tile, DistributionListType.Strong);
			}
		}
		return tile;
	}

	private static BaseAction MakeNewTileAction(GameTile tile, DropData data, int delay)
	{
		tile.gameObject.transform.position = Globals.Grid.GetPositionOf(data.Start);
		tile.Lock();
		mMovingTiles.Add(tile);
		TileCascadeAction action = new TileCascadeAction(tile, data, delay, false, null);
		tile.CurrentCascadeAction = action;
		return action;
	}
	#endregion

	#region Tile types
	/// <summary>
	/// The kinds of tile the level spawns: the active spawn settings that are not dispensers (a colour letter drop is
	/// not a kind of tile).
	/// </summary>
	public static List<GameTileType> GetAvailableTileTypesForCurrentLevel()
	{
		List<GameTileType> types = new List<GameTileType>();
		List<SpawnData> spawns = Globals.Level.Data.SpawnTiles;
		for (int i = 0; i < spawns.Count; i++)
		{
			if (spawns[i].Active && !spawns[i].IsDispenser && spawns[i].Type != GameTileType.ColorLetter && !types.Contains(spawns[i].Type))
			{
				types.Add(spawns[i].Type);
			}
		}
		return types;
	}

	/// <summary>
	/// Picks the kinds of count new tiles: colours by the weights of the level's spawn settings. With drops, the level's
	/// controlled drops (the special tiles and colour letters, ControlledDropItemManager) then take the places of the
	/// first of them, as their limits and intervals let them drop.
	/// </summary>
	public static List<GameTileType> SelectNewTileTypes(int count, bool drops)
	{
		List<GameTileType> types = new List<GameTileType>();
		List<SpawnData> colors = new List<SpawnData>();
		int totalWeight = 0;
		List<SpawnData> spawns = Globals.Level.Data.SpawnTiles;
		for (int i = 0; i < spawns.Count; i++)
		{
			if (spawns[i].Active && !spawns[i].IsDispenser && Game.Instance.Tiles.IsColor(spawns[i].Type))
			{
				colors.Add(spawns[i]);
				totalWeight += spawns[i].Weight;
			}
		}

		for (int n = 0; n < count; n++)
		{
			GameTileType type;
			if (colors.Count == 0)
			{
				List<TileData> all = Game.Instance.Tiles.GetColors;
				type = all[Random.Range(0, all.Count)].Type;
			}
			else if (totalWeight <= 0)
			{
				// No weights set: the colours alike.
				type = colors[Random.Range(0, colors.Count)].Type;
			}
			else
			{
				int roll = Random.Range(0, totalWeight);
				type = colors[colors.Count - 1].Type;
				for (int i = 0; i < colors.Count; i++)
				{
					if (roll < colors[i].Weight)
					{
						type = colors[i].Type;
						break;
					}
					roll -= colors[i].Weight;
				}
			}
			types.Add(type);
		}

		if (drops && Globals.Level.DropItemManager != null)
		{
			List<GameTileType> dropItems = new List<GameTileType>();
			List<ControlledDropItem> items = Globals.Level.DropItemManager.Items;
			for (int i = 0; i < items.Count; i++)
			{
				items[i].EvaluateItemDrops(count, dropItems);
			}
			for (int i = 0; i < dropItems.Count && i < count; i++)
			{
				types[i] = dropItems[i];
			}
		}
		return types;
	}
	#endregion
}
