/*
 * Gathers the matches of one tile color into a group with their combined indices and the awards
 * they earn, and can write all three lists to the log at warning level. Each MatchAward ties a
 * match type to the board index and color it lands on.
 */
using System.Collections.Generic;

[System.Serializable]
public class MatchGroup
{
    public GameTileType Type;
    public List<Match> Matches = new List<Match>();
    public List<int> Indices = new List<int>();
    public List<MatchAward> Awards = new List<MatchAward>();
    public bool PlayerMatch;

    public void Print()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("MATCH GROUP \n     Indices: ");
        for(int i = 0; i < Indices.Count; i++)
        {
            // Puts a comma before every index except the first, giving output like 4, 5, 6.
            builder.Append((i==0 ? string.Empty : ", ")+ Indices[i]);
        }
        builder.Append("\n     Matches:");
        for(int i = 0; i < Matches.Count; i++)
        {
            builder.Append("\n          " + Matches[i].Type +" - "+ Matches[i].Tile);
        }
        builder.Append("\n     Awards:");
        for (int i = 0; i < Awards.Count; i++)
        {
            builder.Append("\n          "+ Awards[i].MatchType + " on index " + Awards[i].Index);
        }
        Logger.Log(builder.ToString(),Logger.AlertType.Warning);
    }
}

[System.Serializable]
public struct MatchAward
{
    public MatchType MatchType;
    public int Index;
    public GameTileType Color;

    public MatchAward(MatchType match, int index, GameTileType color)
    {
        MatchType = match;
        Index = index;
        Color = color;
    }
}
