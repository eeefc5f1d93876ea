/*
 * Packs one board cell into a single 32-bit int through BitUtil: bit 0 is the random flag, bit 1
 * edge fall, bits 2-7 board type, 8-13 deep type, 14-20 game tile, 21-25 boost and 26-31 settings.
 */
using System;

[Serializable]
public class NewGameTileData
{
	// TILE PACKED DATA
	public int Data;

    //TILE_BIT_MAP (32 bits)
    //FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF
    //\6 Settings/\5 BOOST/\___7 TILE___/\_6 DEEP__/\_6 BASE_/f/rnd/
    public bool Rand { get { return BitUtil.ReadBitsAsBool(0, Data); } set { BitUtil.SetBits(0, value, ref Data); } }
    public bool IsEdgeFall { get { return BitUtil.ReadBitsAsBool(1, Data); } set { BitUtil.SetBits(1, value, ref Data); } }
    public BoardTileType Board { get { return BitUtil.ReadBitsAsEnum<BoardTileType>(2, 6, Data); } set { BitUtil.SetBits(2, 6, (int)value, ref Data); } }
    public BoardTileType Deep { get { return BitUtil.ReadBitsAsEnum<BoardTileType>(8, 6, Data); } set { BitUtil.SetBits(8, 6, (int)value, ref Data); } }
    public GameTileType Tile { get { return BitUtil.ReadBitsAsEnum<GameTileType>(14, 7, Data); } set { BitUtil.SetBits(14, 7, (int)value, ref Data); } }
    public BoostType Boost { get { return BitUtil.ReadBitsAsEnum<BoostType>(21, 5, Data); } set { BitUtil.SetBits(21, 5, (int)value, ref Data); } }
	/// <summary>
	/// Settings fills the top six bits, including the sign bit, so Data reads as negative whenever
	/// the highest settings bit is set.
	/// </summary>
	public int Settings { get { return BitUtil.ReadBitsAsInt(26, 6, Data); } set { BitUtil.SetBits(26, 6, value, ref Data); } }

	public NewGameTileData()
	{
	}

	public NewGameTileData(BoardTileType bt, GameTileType gt, BoardTileType deep, 
        BoostType tb, bool rand, int settings, bool edgeFall = false)
	{
		Rand = rand;
		Board = bt;
		Deep = deep;
		Tile = gt;
        Boost = tb;
        Settings = settings;
        IsEdgeFall = edgeFall;
	}

	/// <summary>
	/// Copies the old tile field by field with no capping, unlike NewSpawnData, so each value must
	/// already fit its bit width.
	/// </summary>
	public NewGameTileData(GameTileData data)
	{
		Rand = data.Rand;
		IsEdgeFall = data.IsEdgeFall;
		Board = data.Board;
		Deep = data.Deep;
		Tile = data.Tile;
		Boost = data.Boost;
		Settings = data.SettingsAsInt;
	}
}
