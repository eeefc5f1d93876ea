using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board of a level: the game tiles, board tiles, obstacle tiles and deep tiles, each by index.
/// An index is row * Width + column; row 0 is the top row, rows run down the screen (Direction(0, 1) is down).
/// A square is SquareDimensions in world units; the top left corner of square (column, row) is at
/// origin + (column * width, -row * height), its position (centre) half a square in from there.
/// </summary>
public class Grid
{
	private int mWidth;
	private int mHeight;
	private Vector2 mOrigin;
	private Vector2 mSquareDimensions;

	private GameTile[] mTiles;
	private BoardTile[] mBoardTiles;
	private ObstacleTile[] mObstacleTiles;
	private ObstacleTile[] mDeepTiles;

	// Types placed while the board is being laid out, before (or instead of) the tiles themselves.
	private Dictionary<int, GameTileType> mSpiritGrid = new Dictionary<int, GameTileType>();

	// The game tiles by the square they are drawn over at the moment (tiles in mid fall included).
	private Dictionary<int, GameTile> mInstantGrid = new Dictionary<int, GameTile>();

	public Grid(int width, int height, Vector2 origin, Vector2 squareDimensions)
	{
		mWidth = width;
		mHeight = height;
		mOrigin = origin;
		mSquareDimensions = squareDimensions;

		mTiles = new GameTile[width * height];
		mBoardTiles = new BoardTile[width * height];
		mObstacleTiles = new ObstacleTile[width * height];
		mDeepTiles = new ObstacleTile[width * height];
	}

	#region Dimensions
	public int Width
	{
		get { return mWidth; }
	}

	public int Height
	{
		get { return mHeight; }
	}

	public int Size
	{
		get { return mWidth * mHeight; }
	}

	/// <summary>
	/// The size of one square in world units.
	/// </summary>
	public Vector2 SquareDimensions
	{
		get { return mSquareDimensions; }
	}

	/// <summary>
	/// The size of the whole grid in world units.
	/// </summary>
	public Vector2 BoardDimensions
	{
		get { return new Vector2(mWidth * mSquareDimensions.x, mHeight * mSquareDimensions.y); }
	}
	#endregion

	#region Index and position
	private bool IsInGrid(int index)
	{
		return index >= 0 && index < Size;
	}

	private bool IsInGrid(int col, int row)
	{
		return col >= 0 && col < mWidth && row >= 0 && row < mHeight;
	}

	public int GetRowOfIndex(int index)
	{
		if (!IsInGrid(index))
		{
			return -1;
		}
		return index / mWidth;
	}

	public int GetColOfIndex(int index)
	{
		if (!IsInGrid(index))
		{
			return -1;
		}
		return index % mWidth;
	}

	/// <summary>
	/// The column (x) and row (y) of an index.
	/// </summary>
	public Direction GetDirectionAt(int index)
	{
		if (mWidth == 0)
		{
			return Direction.zero;
		}
		return new Direction(index % mWidth, index / mWidth);
	}

	/// <summary>
	/// The index of a column (x) and row (y). Unchecked, it is the plain row * Width + column even off the grid (a
	/// square above the board gives a negative index); checked, it is -1 off the grid.
	/// </summary>
	public int GetIndexAt(Direction pos, bool check)
	{
		if (check && !IsInGrid(pos.x, pos.y))
		{
			return -1;
		}
		return pos.y * mWidth + pos.x;
	}

	/// <summary>
	/// The index of the square under a world position, or -1 off the grid.
	/// </summary>
	public int GetIndexAt(Vector3 pos)
	{
		if (mSquareDimensions.x <= 0f || mSquareDimensions.y <= 0f)
		{
			return -1;
		}
		int col = Mathf.FloorToInt((pos.x - mOrigin.x) / mSquareDimensions.x);
		int row = Mathf.FloorToInt((mOrigin.y - pos.y) / mSquareDimensions.y);
		if (!IsInGrid(col, row))
		{
			return -1;
		}
		return row * mWidth + col;
	}

	/// <summary>
	/// The index a game tile is kept at, or -1.
	/// </summary>
	public int GetIndexAt(GameTile tile)
	{
		if (tile == null)
		{
			return -1;
		}
		for (int i = 0; i < mTiles.Length; i++)
		{
			if (mTiles[i] == tile)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The index one step (or more) away from an index, or -1 when that is off the grid.
	/// </summary>
	public int GetIndexRelativeTo(int index, Direction dir)
	{
		if (!IsInGrid(index))
		{
			return -1;
		}
		int col = GetColOfIndex(index) + dir.x;
		int row = GetRowOfIndex(index) + dir.y;
		if (!IsInGrid(col, row))
		{
			return -1;
		}
		return row * mWidth + col;
	}

	/// <summary>
	/// The step from b to a (a - b).
	/// </summary>
	public Direction GetDifferenceBetween(int a, int b)
	{
		return GetDirectionAt(a).Subtract(GetDirectionAt(b));
	}

	/// <summary>
	/// The number of orthogonal steps between two indices.
	/// </summary>
	public int GetOrthogonalDistanceBetween(int a, int b)
	{
		Direction d = GetDifferenceBetween(a, b);
		return Mathf.Abs(d.x) + Mathf.Abs(d.y);
	}

	/// <summary>
	/// The world position of the centre of a square.
	/// </summary>
	public Vector3 GetPositionOf(int index)
	{
		return GetPositionOf(GetDirectionAt(index));
	}

	/// <summary>
	/// The world position of the centre of the square at a column (x) and row (y), also off the grid (above the board
	/// for new tiles).
	/// </summary>
	public Vector3 GetPositionOf(Direction pos)
	{
		return new Vector3(mOrigin.x + (pos.x + 0.5f) * mSquareDimensions.x, mOrigin.y - (pos.y + 0.5f) * mSquareDimensions.y, 0f);
	}
	#endregion

	#region Squares
	/// <summary>
	/// True when the index is a square of the board (not a hole in its shape).
	/// </summary>
	public bool IsOnBoard(int index)
	{
		if (!IsInGrid(index))
		{
			return false;
		}
		BoardTile board = mBoardTiles[index];
		return board != null && board.Type != BoardTileType.Empty;
	}

	/// <summary>
	/// True when the index is a square that is drawn as part of the board (the holes of the board are not drawn).
	/// </summary>
	public bool IsOnVisibleBoard(int index)
	{
		return IsOnBoard(index);
	}

	/// <summary>
	/// True when there is a game tile at the index.
	/// </summary>
	public bool IsValid(int index)
	{
		return IsInGrid(index) && mTiles[index] != null;
	}

	/// <summary>
	/// True when there is a game tile at the index that is not buried under an obstacle.
	/// </summary>
	public bool IsPlayable(int index)
	{
		return IsOnBoard(index) && mTiles[index] != null && !IsCovered(index);
	}

	/// <summary>
	/// True when nothing can be moved at the index: off the board, an obstacle that fills or holds the square, or a
	/// locked tile. An empty square is not blocked.
	/// </summary>
	public bool IsLockedOrBlocked(int index)
	{
		if (!IsOnBoard(index))
		{
			return true;
		}
		ObstacleTile obstacle = mObstacleTiles[index];
		if (obstacle != null && (obstacle.Intrusive || obstacle.Trap))
		{
			return true;
		}
		GameTile tile = mTiles[index];
		return tile != null && (tile.Locked || tile.Trapped);
	}

	/// <summary>
	/// True when the tile at the index is free to be matched (allowTrapped) or also to be moved (not allowTrapped).
	/// </summary>
	public bool IsUnlocked(int index, bool allowTrapped)
	{
		if (!IsValid(index) || IsCovered(index))
		{
			return false;
		}
		GameTile tile = mTiles[index];
		if (tile.Locked)
		{
			return false;
		}
		return allowTrapped || !tile.Trapped;
	}

	/// <summary>
	/// True when there is a game tile at the index and it is not trapped.
	/// </summary>
	public bool IsUnTrapped(int index)
	{
		return IsValid(index) && !mTiles[index].Trapped;
	}

	/// <summary>
	/// True when drop items leave the board at this square (set in the level data).
	/// </summary>
	public bool IsEdgeFall(int index)
	{
		return IsInGrid(index) && mBoardTiles[index] != null && mBoardTiles[index].IsEdgeFall;
	}

	// An obstacle that fills the square, over any tile there.
	private bool IsCovered(int index)
	{
		ObstacleTile obstacle = mObstacleTiles[index];
		return obstacle != null && obstacle.Intrusive;
	}
	#endregion

	#region Getters
	public GameTile GetGameTileAt(int index)
	{
		if (!IsInGrid(index))
		{
			return null;
		}
		return mTiles[index];
	}

	public GameTile GetGameTileAt(Vector3 pos)
	{
		return GetGameTileAt(GetIndexAt(pos));
	}

	public GameTile GetGameTileAt(Direction pos)
	{
		return GetGameTileAt(GetIndexAt(pos, true));
	}

	public GameTileType GetGameTileTypeAt(int index)
	{
		GameTile tile = GetGameTileAt(index);
		if (tile == null)
		{
			return GameTileType.None;
		}
		return tile.Type;
	}

	public BoardTile GetBoardTileAt(int index)
	{
		if (!IsInGrid(index))
		{
			return null;
		}
		return mBoardTiles[index];
	}

	public ObstacleTile GetObstacleTileAt(int index)
	{
		if (!IsInGrid(index))
		{
			return null;
		}
		return mObstacleTiles[index];
	}

	public ObstacleTile GetDeepTileAt(int index)
	{
		if (!IsInGrid(index))
		{
			return null;
		}
		return mDeepTiles[index];
	}

	/// <summary>
	/// The type the evaluator sees at an index: the type placed in the spirit grid there if any, else the type of a tile
	/// that can take part in a match (None for no tile, a locked tile or a tile under an obstacle).
	/// </summary>
	public GameTileType GetTypeForGridEvaluator(int index)
	{
		if (!IsInGrid(index))
		{
			return GameTileType.None;
		}
		GameTileType spirit;
		if (mSpiritGrid.TryGetValue(index, out spirit))
		{
			return spirit;
		}
		if (!IsUnlocked(index, true))
		{
			return GameTileType.None;
		}
		return mTiles[index].Type;
	}
	#endregion

	#region Spirit grid
	/// <summary>
	/// Places a type at an index for the evaluator only, while the tiles of the board are being chosen.
	/// </summary>
	public void PlaceSpiritType(GameTileType type, int index)
	{
		mSpiritGrid[index] = type;
	}

	public void ClearSpiritGrid()
	{
		mSpiritGrid.Clear();
	}
	#endregion

	#region Instant grid
	/// <summary>
	/// Notes which game tile is drawn over each square right now, falling tiles at where they are in their fall.
	/// </summary>
	public void SetInstantGrid()
	{
		mInstantGrid.Clear();
		for (int i = 0; i < mTiles.Length; i++)
		{
			GameTile tile = mTiles[i];
			if (tile == null)
			{
				continue;
			}
			int at = GetIndexAt(tile.gameObject.transform.position);
			if (at >= 0 && !mInstantGrid.ContainsKey(at))
			{
				mInstantGrid.Add(at, tile);
			}
		}
	}

	/// <summary>
	/// The tiles of the instant grid on the diagonals of an index, out to a distance.
	/// </summary>
	public List<GameTile> GetInstantX(int index, int distance)
	{
		List<GameTile> tiles = new List<GameTile>();
		for (int d = 1; d <= distance; d++)
		{
			AddInstantTile(tiles, index, new Direction(-d, -d));
			AddInstantTile(tiles, index, new Direction(d, -d));
			AddInstantTile(tiles, index, new Direction(-d, d));
			AddInstantTile(tiles, index, new Direction(d, d));
		}
		return tiles;
	}

	private void AddInstantTile(List<GameTile> tiles, int index, Direction dir)
	{
		GameTile tile;
		if (mInstantGrid.TryGetValue(GetIndexRelativeTo(index, dir), out tile))
		{
			tiles.Add(tile);
		}
	}
	#endregion

	#region Placing and removing
	public void AddBoardTile(BoardTile tile, int index)
	{
		mBoardTiles[index] = tile;
	}

	/// <summary>
	/// Keeps a game tile at an index; the square is to be evaluated for matches.
	/// </summary>
	public void AddTile(GameTile tile, int index)
	{
		mTiles[index] = tile;
		tile.Index = index;
		GridEvaluator.MarkDirty(index);
	}

	/// <summary>
	/// Takes the game tile at an index off the grid (the tile object itself is left alone).
	/// </summary>
	public void LiftTile(int index)
	{
		if (IsInGrid(index))
		{
			mTiles[index] = null;
		}
	}

	/// <summary>
	/// The tile at an index changed (its type or boost); it is to be evaluated for matches.
	/// </summary>
	public void Change(int index)
	{
		GridEvaluator.MarkDirty(index);
	}

	/// <summary>
	/// Swaps the game tiles of two indices.
	/// </summary>
	public void Swap(int index1, int index2)
	{
		GameTile t1 = mTiles[index1];
		GameTile t2 = mTiles[index2];
		mTiles[index1] = t2;
		mTiles[index2] = t1;
		if (t1 != null)
		{
			t1.Index = index2;
		}
		if (t2 != null)
		{
			t2.Index = index1;
		}
		GridEvaluator.MarkDirty(index1);
		GridEvaluator.MarkDirty(index2);
	}

	public void AddObstacleTile(ObstacleTile tile, int index)
	{
		mObstacleTiles[index] = tile;
	}

	/// <summary>
	/// Puts a new obstacle on the board at an index and sets its depth for its row.
	/// </summary>
	public void PlaceObstacleTile(ObstacleTile tile, int index)
	{
		mObstacleTiles[index] = tile;
		tile.SetDepth();
	}

	/// <summary>
	/// Moves an obstacle from its index to another.
	/// </summary>
	public void PlaceTile(ObstacleTile tile, int index)
	{
		if (IsInGrid(tile.Index) && mObstacleTiles[tile.Index] == tile)
		{
			mObstacleTiles[tile.Index] = null;
		}
		mObstacleTiles[index] = tile;
		tile.Index = index;
		tile.SetDepth();
	}

	public void ClearObstacleTile(int index)
	{
		if (IsInGrid(index))
		{
			mObstacleTiles[index] = null;
		}
	}

	public void AddDeepTile(ObstacleTile tile, int index)
	{
		mDeepTiles[index] = tile;
	}

	/// <summary>
	/// Puts a new deep tile on the board at an index and sets its depth for its row.
	/// </summary>
	public void PlaceDeepTile(ObstacleTile tile, int index)
	{
		mDeepTiles[index] = tile;
		tile.SetDepth();
	}

	public void ClearDeepTile(int index)
	{
		if (IsInGrid(index))
		{
			mDeepTiles[index] = null;
		}
	}

	/// <summary>
	/// Forgets every tile of the board.
	/// </summary>
	public void ClearAll()
	{
		for (int i = 0; i < Size; i++)
		{
			mTiles[i] = null;
			mBoardTiles[i] = null;
			mObstacleTiles[i] = null;
			mDeepTiles[i] = null;
		}
		mSpiritGrid.Clear();
		mInstantGrid.Clear();
	}
	#endregion

	#region Damage
	/// <summary>
	/// Hits every layer of a square: the game tile, the obstacle, the board tile and (unless the obstacle covers it) the
	/// deep tile. Each adds its reaction to the action set.
	/// </summary>
	public void ApplyDamage(int index, DamageType type, GameTileType color, int amount, ActionSet set)
	{
		if (!IsInGrid(index))
		{
			return;
		}
		GameTile tile = mTiles[index];
		if (tile != null)
		{
			tile.Damage(type, color, amount, set);
		}
		ObstacleTile obstacle = mObstacleTiles[index];
		if (obstacle != null)
		{
			obstacle.Damage(type, color, amount, set);
		}
		BoardTile board = mBoardTiles[index];
		if (board != null)
		{
			board.Damage(type, color, amount, set);
		}
		ObstacleTile deep = mDeepTiles[index];
		if (deep != null && (obstacle == null || !obstacle.DeepIntrusive))
		{
			deep.Damage(type, color, amount, set);
		}
	}

	/// <summary>
	/// Hits the game tile, the obstacle and the deep tile of a square at once, outside any action set.
	/// </summary>
	public void ApplyInstantDamage(int index, DamageType type, GameTileType color, int amount)
	{
		if (!IsInGrid(index))
		{
			return;
		}
		GameTile tile = mTiles[index];
		if (tile != null)
		{
			tile.InstantDamage(type, color, amount);
		}
		ObstacleTile obstacle = mObstacleTiles[index];
		if (obstacle != null)
		{
			obstacle.InstantDamage(type, color, amount);
		}
		ObstacleTile deep = mDeepTiles[index];
		if (deep != null && (obstacle == null || !obstacle.DeepIntrusive))
		{
			deep.InstantDamage(type, color, amount);
		}
	}
	#endregion

	#region Index lists
	/// <summary>
	/// The indices of a row, less the index to leave out (-1 for none); onBoardOnly leaves out the holes of the board.
	/// </summary>
	public List<int> GetIndicesAtRow(int row, int leaveOut = -1, bool onBoardOnly = false)
	{
		List<int> indices = new List<int>();
		if (row < 0 || row >= mHeight)
		{
			return indices;
		}
		for (int col = 0; col < mWidth; col++)
		{
			AddIndex(indices, row * mWidth + col, leaveOut, onBoardOnly);
		}
		return indices;
	}

	/// <summary>
	/// The indices of a column, less the index to leave out (-1 for none); onBoardOnly leaves out the holes of the board.
	/// </summary>
	public List<int> GetIndicesAtCol(int col, int leaveOut = -1, bool onBoardOnly = false)
	{
		List<int> indices = new List<int>();
		if (col < 0 || col >= mWidth)
		{
			return indices;
		}
		for (int row = 0; row < mHeight; row++)
		{
			AddIndex(indices, row * mWidth + col, leaveOut, onBoardOnly);
		}
		return indices;
	}

	/// <summary>
	/// The indices of a row and the rows above and below it.
	/// </summary>
	public List<int> GetIndicesAtRows(int row, int leaveOut = -1, bool onBoardOnly = false)
	{
		List<int> indices = new List<int>();
		for (int r = row - 1; r <= row + 1; r++)
		{
			indices.AddRange(GetIndicesAtRow(r, leaveOut, onBoardOnly));
		}
		return indices;
	}

	/// <summary>
	/// The indices of a column and the columns left and right of it.
	/// </summary>
	public List<int> GetIndicesAtCols(int col, int leaveOut = -1, bool onBoardOnly = false)
	{
		List<int> indices = new List<int>();
		for (int c = col - 1; c <= col + 1; c++)
		{
			indices.AddRange(GetIndicesAtCol(c, leaveOut, onBoardOnly));
		}
		return indices;
	}

	/// <summary>
	/// The row and the column of an index, without the index itself.
	/// </summary>
	public List<int> GetIndicesAtCross(int index)
	{
		List<int> indices = GetIndicesAtRow(GetRowOfIndex(index), index);
		indices.AddRange(GetIndicesAtCol(GetColOfIndex(index), index));
		return indices;
	}

	/// <summary>
	/// The squares of the board next to an index (up, left, right, down).
	/// </summary>
	public List<int> GetIndicesAdjacent(int index)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < 4; i++)
		{
			int next = GetIndexRelativeTo(index, new Direction(i));
			if (IsOnBoard(next))
			{
				indices.Add(next);
			}
		}
		return indices;
	}

	/// <summary>
	/// The squares next to an index that hold a colour tile.
	/// </summary>
	public List<int> GetColoredIndicesAdjacent(int index)
	{
		List<int> indices = new List<int>();
		List<int> adjacent = GetIndicesAdjacent(index);
		for (int i = 0; i < adjacent.Count; i++)
		{
			if (IsValid(adjacent[i]) && Game.Instance.Tiles.IsColor(mTiles[adjacent[i]].Type))
			{
				indices.Add(adjacent[i]);
			}
		}
		return indices;
	}

	/// <summary>
	/// The squares next to any index of a group that are not in the group themselves.
	/// </summary>
	public List<int> GetIndicesAdjacentToGroup(List<int> group)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < group.Count; i++)
		{
			List<int> adjacent = GetIndicesAdjacent(group[i]);
			for (int j = 0; j < adjacent.Count; j++)
			{
				if (!group.Contains(adjacent[j]) && !indices.Contains(adjacent[j]))
				{
					indices.Add(adjacent[j]);
				}
			}
		}
		return indices;
	}

	/// <summary>
	/// The indices of the square of the given radius around an index, without the index itself.
	/// </summary>
	public List<int> GetIndicesSurrounding(int index, int radius, bool onBoardOnly = false)
	{
		List<int> indices = new List<int>();
		for (int y = -radius; y <= radius; y++)
		{
			for (int x = -radius; x <= radius; x++)
			{
				if (x == 0 && y == 0)
				{
					continue;
				}
				AddIndex(indices, GetIndexRelativeTo(index, new Direction(x, y)), -1, onBoardOnly);
			}
		}
		return indices;
	}

	/// <summary>
	/// Every square of the board but the centre.
	/// </summary>
	public List<int> GetAllIndicesOnBoard(int center)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < Size; i++)
		{
			AddIndex(indices, i, center, true);
		}
		return indices;
	}

	/// <summary>
	/// The V that a breaking cactus throws: the two diagonals rising from the cactus, two squares long.
	/// </summary>
	public List<int> GetVPattern(int index)
	{
		List<int> indices = new List<int>();
		for (int d = 1; d <= 2; d++)
		{
			AddIndex(indices, GetIndexRelativeTo(index, new Direction(-d, -d)), -1, true);
			AddIndex(indices, GetIndexRelativeTo(index, new Direction(d, -d)), -1, true);
		}
		return indices;
	}

	/// <summary>
	/// The squares of the V pattern of an index (see GetVPattern).
	/// </summary>
	public List<int> GetIndicesAtV(int index)
	{
		return GetVPattern(index);
	}

	private void AddIndex(List<int> indices, int index, int leaveOut, bool onBoardOnly)
	{
		if (!IsInGrid(index) || index == leaveOut)
		{
			return;
		}
		if (onBoardOnly && !IsOnBoard(index))
		{
			return;
		}
		indices.Add(index);
	}
	#endregion

	#region Tile queries
	/// <summary>
	/// The indices of the colour tiles on the board; includeLocked keeps the locked ones too.
	/// </summary>
	public List<int> GetAllColoredIndices(bool includeLocked)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < Size; i++)
		{
			GameTile tile = mTiles[i];
			if (tile == null || !IsOnBoard(i) || !Game.Instance.Tiles.IsColor(tile.Type))
			{
				continue;
			}
			if (!includeLocked && tile.Locked)
			{
				continue;
			}
			indices.Add(i);
		}
		return indices;
	}

	/// <summary>
	/// The indices of the colour tiles that can be picked: not locked, not trapped, not under an obstacle.
	/// </summary>
	public List<int> GetValidColoredTiles()
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < Size; i++)
		{
			if (IsUnlocked(i, false) && Game.Instance.Tiles.IsColor(mTiles[i].Type))
			{
				indices.Add(i);
			}
		}
		return indices;
	}

	/// <summary>
	/// The indices of the tiles of one colour; includeLocked keeps the locked ones too.
	/// </summary>
	public List<int> GetIndicesOfColor(GameTileType type, bool includeLocked)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < Size; i++)
		{
			GameTile tile = mTiles[i];
			if (tile == null || tile.Type != type)
			{
				continue;
			}
			if (!includeLocked && tile.Locked)
			{
				continue;
			}
			indices.Add(i);
		}
		return indices;
	}

	public List<int> GetIndicesOfGameTileType(GameTileType type)
	{
		return GetIndicesOfColor(type, true);
	}

	public List<int> GetIndicesOfBoostType(BoostType boost)
	{
		List<int> indices = new List<int>();
		for (int i = 0; i < Size; i++)
		{
			if (mTiles[i] != null && mTiles[i].Boost == boost)
			{
				indices.Add(i);
			}
		}
		return indices;
	}

	/// <summary>
	/// Up to count colour tiles, picked at random, that are not of the given colour and are free to change.
	/// </summary>
	public List<GameTile> GetRandomGameTilesNotThisColor(GameTileType color, int count)
	{
		List<GameTile> candidates = new List<GameTile>();
		List<int> colored = GetValidColoredTiles();
		for (int i = 0; i < colored.Count; i++)
		{
			if (mTiles[colored[i]].Type != color)
			{
				candidates.Add(mTiles[colored[i]]);
			}
		}
		List<GameTile> picked = new List<GameTile>();
		while (picked.Count < count && candidates.Count > 0)
		{
			int r = Random.Range(0, candidates.Count);
			picked.Add(candidates[r]);
			candidates.RemoveAt(r);
		}
		return picked;
	}

	/// <summary>
	/// The colour with the most tiles on the board that a boost can break, or None.
	/// </summary>
	public GameTileType GetMostPrevelantBoostableGameTileType()
	{
		Dictionary<GameTileType, int> counts = new Dictionary<GameTileType, int>();
		GameTileType best = GameTileType.None;
		int bestCount = 0;
		for (int i = 0; i < Size; i++)
		{
			GameTile tile = mTiles[i];
			if (tile == null || tile.Locked || tile.Trapped || !Game.Instance.Tiles.IsColor(tile.Type))
			{
				continue;
			}
			int count;
			counts.TryGetValue(tile.Type, out count);
			count++;
			counts[tile.Type] = count;
			if (count > bestCount)
			{
				bestCount = count;
				best = tile.Type;
			}
		}
		return best;
	}

	public int CountTileType(GameTileType type)
	{
		int count = 0;
		for (int i = 0; i < Size; i++)
		{
			if (mTiles[i] != null && mTiles[i].Type == type)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The number of obstacles and deep tiles of a type on the board.
	/// </summary>
	public int CountObstacleType(BoardTileType type)
	{
		int count = 0;
		for (int i = 0; i < Size; i++)
		{
			if (mObstacleTiles[i] != null && mObstacleTiles[i].Type == type)
			{
				count++;
			}
			if (mDeepTiles[i] != null && mDeepTiles[i].Type == type)
			{
				count++;
			}
		}
		return count;
	}
	#endregion
}
