using System.Collections.Generic;

/// <summary>
/// What each kind of game tile is: the colours that match, the special tiles and how they play, and the boost each
/// kind carries. Made when the game's data is loaded (Game.Instance.Tiles).
/// </summary>
public class TilesReference
{
	private List<TileData> mColors = new List<TileData>();
	private List<TileData> mSpecialDropables = new List<TileData>();

	// The tiles that fire when swapped, without a match.
	private List<GameTileType> mBonusTiles = new List<GameTileType>();

	// The boosts that combine when two boosted tiles are swapped together.
	private List<BoostType> mComboBoosts = new List<BoostType>();

	// The boost a kind of tile carries when it is made.
	private Dictionary<GameTileType, BoostType> mDefaultBoosts = new Dictionary<GameTileType, BoostType>();

	public TilesReference()
	{
		mColors.Add(new TileData(GameTileType.Blue));
		mColors.Add(new TileData(GameTileType.Red));
		mColors.Add(new TileData(GameTileType.Green));
		mColors.Add(new TileData(GameTileType.Yellow));
		mColors.Add(new TileData(GameTileType.Purple));
		mColors.Add(new TileData(GameTileType.Pink));

		mSpecialDropables.Add(new TileData(GameTileType.ColorPurge));
		mSpecialDropables.Add(new TileData(GameTileType.Box));
		mSpecialDropables.Add(new TileData(GameTileType.LineClear));
		mSpecialDropables.Add(new TileData(GameTileType.Item));
		mSpecialDropables.Add(new TileData(GameTileType.ItemStrong));
		mSpecialDropables.Add(new TileData(GameTileType.Water));
		mSpecialDropables.Add(new TileData(GameTileType.Stackable1));
		mSpecialDropables.Add(new TileData(GameTileType.Snowball));
		mSpecialDropables.Add(new TileData(GameTileType.Cactus));
		mSpecialDropables.Add(new TileData(GameTileType.Blossom));

		mBonusTiles.Add(GameTileType.ColorPurge);
		mBonusTiles.Add(GameTileType.Box);
		mBonusTiles.Add(GameTileType.LineClear);

		mComboBoosts.Add(BoostType.ColorPurge);
		mComboBoosts.Add(BoostType.Bomb);
		mComboBoosts.Add(BoostType.Cross);
		mComboBoosts.Add(BoostType.Horz);
		mComboBoosts.Add(BoostType.Vert);

		mDefaultBoosts.Add(GameTileType.ColorPurge, BoostType.ColorPurge);
		mDefaultBoosts.Add(GameTileType.Box, BoostType.Bomb);
		mDefaultBoosts.Add(GameTileType.LineClear, BoostType.Cross);
		mDefaultBoosts.Add(GameTileType.Cactus, BoostType.VShape);
	}

	/// <summary>
	/// The colours of the game (the tiles that match).
	/// </summary>
	public List<TileData> GetColors
	{
		get { return mColors; }
	}

	/// <summary>
	/// The special tiles a level can drop onto the board.
	/// </summary>
	public List<TileData> GetSpecialDropables
	{
		get { return mSpecialDropables; }
	}

	public bool IsColor(GameTileType type)
	{
		for (int i = 0; i < mColors.Count; i++)
		{
			if (mColors[i].Type == type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True for the tiles that make matches: the colours.
	/// </summary>
	public bool IsMatchable(GameTileType type)
	{
		return IsColor(type);
	}

	/// <summary>
	/// True for the tiles that are neither a colour nor a drop item (letter items, seeds): the boost tiles and the tiles
	/// with a play of their own (cactus, snowball, water, blossom...).
	/// </summary>
	public bool IsSpecial(GameTileType type)
	{
		if (type == GameTileType.None || IsColor(type))
		{
			return false;
		}
		return type != GameTileType.Item && type != GameTileType.ItemStrong && type != GameTileType.ColorLetter
			&& type != GameTileType.SeedDrop;
	}

	/// <summary>
	/// True for the tiles that fire when swapped (butterfly, sunflower, lily).
	/// </summary>
	public bool IsBonusTile(GameTileType type)
	{
		return mBonusTiles.Contains(type);
	}

	/// <summary>
	/// True for the tiles whose swap is a move even without a match.
	/// </summary>
	public bool IsMoveWithoutMatch(GameTileType type)
	{
		return mBonusTiles.Contains(type);
	}

	/// <summary>
	/// True for the tiles that a boost breaks: the colours, the boost tiles (they fire) and the cactus.
	/// </summary>
	public bool IsBoostBreakable(GameTileType type)
	{
		return IsColor(type) || mBonusTiles.Contains(type) || type == GameTileType.Cactus;
	}

	/// <summary>
	/// True when two boosts swapped together make a combo.
	/// </summary>
	public bool IsBoostCombo(BoostType b1, BoostType b2)
	{
		return mComboBoosts.Contains(b1) && mComboBoosts.Contains(b2);
	}

	/// <summary>
	/// The boost a new tile of a kind carries.
	/// </summary>
	public BoostType GetDefaultBoost(GameTileType type)
	{
		BoostType boost;
		if (mDefaultBoosts.TryGetValue(type, out boost))
		{
			return boost;
		}
		return BoostType.Normal;
	}
}
