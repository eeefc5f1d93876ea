/*
 * Holds one boost's type, affected tile indices, source index and star-dust count; Id packs the
 * type into the low four bits with the first index above them, or 0 when empty.
 */
using System.Collections.Generic;

public class Boost
{
    public int SourceIndex;
    public BoostType Type;
    public List<int> Indices = new List<int>();
    public int StarDustCount;

    public int Id { get { return Indices.Count > 0 ? (((int)Type) | (Indices[0] << 4)) : 0; } }

    public Boost(List<int> tiles, int si, BoostType type, int starAffected)
    {
        Indices.AddRange(tiles);
        SourceIndex = si;
        Type = type;
        StarDustCount = starAffected;
    }

    public override string ToString()
    {
        return "boost: " + Type;
    }
}
