/*
 * Describes one line or shape of same-colored tiles by its sorted board indices, extra bonus
 * indices, shape type and tile color, and works out from the type whether it runs vertically. Two
 * static tables, filled once by InitializeMatchValues, map each shape type to a float value and to
 * the boost it awards.
 */
using System.Collections.Generic;

[System.Serializable]
public class Match
{
    public GameTileType Tile;
    public MatchType Type;
	public bool Vertical;
    public bool PlayerMatch;

    /// <summary>
    /// Both constructors sort this list in ascending order, so Indices[0] is always the smallest
    /// board index.
    /// </summary>
    public List<int> Indices = new List<int>();
    public List<int> BonusIndices = new List<int>();
    /// <summary>
    /// Type fills the low four bits and the smallest index sits above them, e.g. type value 3 with
    /// smallest index 10 gives 3 | 160 = 163. With no regular indices the first bonus index is
    /// used, so at least one of the two lists must be non-empty.
    /// </summary>
    public int Id { get { return Indices.Count > 0 ? (((int)Type) | (Indices[0] << 4)) : (((int)Type) | (BonusIndices[0] << 4)); } }

    /// <summary>
    /// Maps a shape type to a float value, e.g. a horizontal four is worth 2.5 and a vertical four
    /// 2.0.
    /// </summary>
    public static Dictionary<MatchType, float> MatchValues = new Dictionary<MatchType, float>();
    public static Dictionary<MatchType, BoostType> MatchAwards = new Dictionary<MatchType, BoostType>();

    public Match(List<int> i, List<int> bonuses, MatchType t, GameTileType tt, bool playerMatch = false)
    {
        Indices.AddRange(i);
        Indices.Sort();
        Tile = tt;
        BonusIndices.AddRange(bonuses);
        Type = t;

        SetOrientation();
        PlayerMatch = playerMatch;
    }

    /// <summary>
    /// A negative bonus means no bonus index is stored; PlayerMatch stays false with this
    /// constructor.
    /// </summary>
    public Match(List<int> i, int bonus, MatchType t, GameTileType tt)
    {
        Indices.AddRange(i);
        Indices.Sort();
        Tile = tt;
        if(bonus >= 0)
        {
            BonusIndices.Add(bonus);
        }
        Type = t;
        SetOrientation();
    }

    private void SetOrientation()
    {
        // Only these seven types count as vertical; every other type, including the T, L and box
        // shapes not listed, is treated as not vertical.
        if (Type == MatchType.VEight || Type == MatchType.VSeven || Type == MatchType.VSix ||
            Type == MatchType.VFive || Type == MatchType.VFour || Type == MatchType.VThree
            || Type == MatchType.VertT)
        {
            Vertical = true;
        }
        else
        {
            Vertical = false;
        }
    }

    public override string ToString()
    {
        return "MATCH ID: " + Id + " TypeId: " + (int)Type + " Smallest Index Shifted : " + (Indices[0] << 4);
    }

    /// <summary>
    /// Uses Dictionary.Add, so a second call throws ArgumentException on the first duplicate key;
    /// call it once, before either table is read.
    /// </summary>
    public static void InitializeMatchValues()
    {
        MatchValues.Add(MatchType.HThree, 1.0f);
        MatchValues.Add(MatchType.VThree, 1.0f);
        MatchValues.Add(MatchType.HFour, 2.5f);
        MatchValues.Add(MatchType.VFour, 2.0f);
        MatchValues.Add(MatchType.BoxFour, 2.0f);
        MatchValues.Add(MatchType.HFive, 5.0f);
        MatchValues.Add(MatchType.VFive, 5.0f);
        MatchValues.Add(MatchType.ShapeL, 3.0f);
        MatchValues.Add(MatchType.VertT, 4.5f);
        MatchValues.Add(MatchType.HorzT, 4.5f);
        MatchValues.Add(MatchType.HSix, 6.0f);
        MatchValues.Add(MatchType.VSix, 6.0f);
        MatchValues.Add(MatchType.HSeven, 7.0f);
        MatchValues.Add(MatchType.VSeven, 7.0f);
        MatchValues.Add(MatchType.HEight, 7.0f);
        MatchValues.Add(MatchType.VEight, 7.0f);
        MatchValues.Add(MatchType.HNine, 7.0f);
        MatchValues.Add(MatchType.VNine, 7.0f);
        MatchValues.Add(MatchType.FiveT, 5.5f);
        MatchValues.Add(MatchType.Special, 2.5f);

        MatchAwards.Add(MatchType.HThree, BoostType.Normal);
        MatchAwards.Add(MatchType.VThree, BoostType.Normal);
        MatchAwards.Add(MatchType.HFour, BoostType.Vert);
        MatchAwards.Add(MatchType.VFour, BoostType.Horz);
        MatchAwards.Add(MatchType.BoxFour, BoostType.Normal);
        MatchAwards.Add(MatchType.HFive, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VFive, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.ShapeL, BoostType.Bomb);
        MatchAwards.Add(MatchType.VertT, BoostType.Cross);
        MatchAwards.Add(MatchType.HorzT, BoostType.Cross);
        MatchAwards.Add(MatchType.HSix, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VSix, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.HSeven, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VSeven, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.HEight, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VEight, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.HNine, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.VNine, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.FiveT, BoostType.ColorPurge);
        MatchAwards.Add(MatchType.Special, BoostType.Normal);
    }
}
