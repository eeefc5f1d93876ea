/*
 * Packs one spawn tile's settings into two ints through BitUtil. Tile holds the type, active flag,
 * weight and a stop flag, and Drop holds six counts and intervals. Each property reads or writes
 * its own bit range of the backing int instead of a separate field.
 */
using System;
using UnityEngine;

[Serializable]
public class NewSpawnData 
{
	// PACKED DATA
	public int Tile;
	public int Drop;

	// BIT_MAP : TILE
    //    \_____17 UNUSED_____/Stop/\_6 WEIGHT_/Active/\_7 TYPE_/
	public GameTileType Type { get { return BitUtil.ReadBitsAsEnum<GameTileType>(0, 7, Tile); } set { BitUtil.SetBits(0, 7, (int)value, ref Tile); } }
    public bool Active { get { return BitUtil.ReadBitsAsBool(7, Tile); } set { BitUtil.SetBits(7, value, ref Tile); } }
    public int Weight { get { return BitUtil.ReadBitsAsInt(8, 6, Tile); } set { BitUtil.SetBits(8, 6, value, ref Tile); } }
    public bool StopWhenObjectiveIsMet { get { return BitUtil.ReadBitsAsBool(14, Tile); } set { BitUtil.SetBits(14, value, ref Tile); } }

    // BIT_MAP : DROP
    //    \_5 NetTI_/\_6 GrossTI_/\4 NetMI/\5 GrossMI/\5 MaxAtOnce/\_7 MAX_/
    public int Max { get { return BitUtil.ReadBitsAsInt(0, 7, Drop); } set { BitUtil.SetBits(0, 7, value, ref Drop); } }
    public int MaxAtOnce { get { return BitUtil.ReadBitsAsInt(7, 5, Drop); } set { BitUtil.SetBits(7, 5, value, ref Drop); } }
    public int GrossInterval { get { return BitUtil.ReadBitsAsInt(12, 5, Drop); } set { BitUtil.SetBits(12, 5, value, ref Drop); } }
    public int NetInterval { get { return BitUtil.ReadBitsAsInt(17, 4, Drop); } set { BitUtil.SetBits(17, 4, value, ref Drop); } }
    public int GrossTileInterval { get { return BitUtil.ReadBitsAsInt(21, 6, Drop); } set { BitUtil.SetBits(21, 6, value, ref Drop); } }
    public int NetTileInterval { get { return BitUtil.ReadBitsAsInt(27, 5, Drop); } set { BitUtil.SetBits(27, 5, value, ref Drop); } }

    public NewSpawnData() 
	{
	}

	/// <summary>
	/// Converts an old SpawnData, capping each value at or below what its field can hold, e.g. Max
	/// has 7 bits (up to 127) and is capped at 63, and Weight has 6 bits and is capped at 31.
	/// Negative values pass through unclamped, and StopWhenObjectiveIsMet always starts false.
	/// </summary>
	public NewSpawnData(SpawnData data)
	{
        Type = data.Type;
        Active = data.Active;
        Weight = Mathf.Min(data.Weight, 31);
        Max = Mathf.Min(data.Max, 63);
        MaxAtOnce = Mathf.Min(data.MaxAtOnce, 15);
        GrossInterval = Mathf.Min(data.GrossInterval, 15);
        NetInterval = Mathf.Min(data.NetInterval, 7);
        GrossTileInterval = Mathf.Min(data.GrossTileInterval, 31);
        NetTileInterval = Mathf.Min(data.NetTileInterval, 15);
        StopWhenObjectiveIsMet = false;
	}
}
