/*
 * Works on the old LevelsData model. One method repacks it into NewLevelsData and saves that
 * through DataManager. The other builds a frequency table for each of seven spawn-tile settings
 * across every level and writes the tables to the Unity console without changing the data.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LevelsDataConverter
{
    /// <summary>
    /// Every level, grid tile and spawn tile is converted inside the NewLevelsData constructor
    /// chain, where spawn values above their field limits are capped, so the saved file can differ
    /// from the source.
    /// </summary>
    public static void ConvertLevelsDataAndSave(LevelsData data)
    {
        NewLevelsData newLevelsData = new NewLevelsData(data);
        DataManager.Instance.SerializeAndSaveNewVersion<NewLevelsData>(DataType.Levels, newLevelsData, "1");
    }

    public static void AnalyzeLevelsData(LevelsData data)
    {
        // Each dictionary maps a setting value to the number of spawn tiles, across all levels,
        // that use that value.
        Dictionary<int, int> weights = new Dictionary<int, int>();
        Dictionary<int, int> gtis = new Dictionary<int, int>();
        Dictionary<int, int> ntis = new Dictionary<int, int>();
        Dictionary<int, int> gmis = new Dictionary<int, int>();
        Dictionary<int, int> nmis = new Dictionary<int, int>();
        Dictionary<int, int> maxs = new Dictionary<int, int>();
        Dictionary<int, int> atOnces = new Dictionary<int, int>();

        // Walks every spawn tile of every level; a level with no spawn tiles adds nothing.
        for (int i = 0; i < data.LevelsList.Count; i++)
        {
            for (int n = 0; n < data.LevelsList[i].SpawnTiles.Count; n++)
            {
                int weight = data.LevelsList[i].SpawnTiles[n].Weight;
                // The key is added with a zero count the first time it is seen, so the increment
                // below never hits a missing key; e.g. weights 5, 5 and 10 end as {5: 2, 10: 1}.
                if (!weights.ContainsKey(weight))
                {
                    weights.Add(weight, 0);
                }
                weights[weight]++;

                int gti = data.LevelsList[i].SpawnTiles[n].GrossTileInterval;
                if (!gtis.ContainsKey(gti))
                {
                    gtis.Add(gti, 0);
                }
                gtis[gti]++;

                int nti = data.LevelsList[i].SpawnTiles[n].NetTileInterval;
                if (!ntis.ContainsKey(nti))
                {
                    ntis.Add(nti, 0);
                }
                ntis[nti]++;

                int gmi = data.LevelsList[i].SpawnTiles[n].GrossInterval;
                if (!gmis.ContainsKey(gmi))
                {
                    gmis.Add(gmi, 0);
                }
                gmis[gmi]++;

                int nmi = data.LevelsList[i].SpawnTiles[n].NetInterval;
                if (!nmis.ContainsKey(nmi))
                {
                    nmis.Add(nmi, 0);
                }
                nmis[nmi]++;

                int max = data.LevelsList[i].SpawnTiles[n].Max;
                if (!maxs.ContainsKey(max))
                {
                    maxs.Add(max, 0);
                }
                maxs[max]++;

                int atOnce = data.LevelsList[i].SpawnTiles[n].MaxAtOnce;
                if (!atOnces.ContainsKey(atOnce))
                {
                    atOnces.Add(atOnce, 0);
                }
                atOnces[atOnce]++;


            }
        }

        // Each table prints in dictionary enumeration order, not sorted by value, as one "label:
        // value = count" line per distinct value under its heading.
        System.Text.StringBuilder builder = new System.Text.StringBuilder(string.Empty);
        builder.Append("WEIGHTS\n");
        foreach(KeyValuePair<int, int> pair in weights)
        {
            builder.Append("Weight: " + pair.Key + " = " + pair.Value +"\n");
        }
        builder.Append("GROSS TILE INTERVALS\n");
        foreach (KeyValuePair<int, int> pair in gtis)
        {
            builder.Append("gti: " + pair.Key + " = " + pair.Value + "\n");
        }
        builder.Append("NET TILE INTERVALS\n");
        foreach (KeyValuePair<int, int> pair in ntis)
        {
            builder.Append("nti: " + pair.Key + " = " + pair.Value + "\n");
        }
        builder.Append("GROSS MOVES INTERVALS\n");
        foreach (KeyValuePair<int, int> pair in gmis)
        {
            builder.Append("gmi: " + pair.Key + " = " + pair.Value + "\n");
        }
        builder.Append("NET MOVES INTERVALS\n");
        foreach (KeyValuePair<int, int> pair in nmis)
        {
            builder.Append("nmi: " + pair.Key + " = " + pair.Value + "\n");
        }
        builder.Append("MAX TILES\n");
        foreach (KeyValuePair<int, int> pair in maxs)
        {
            builder.Append("max: " + pair.Key + " = " + pair.Value + "\n");
        }
        builder.Append("MAX AT ONCE\n");
        foreach (KeyValuePair<int, int> pair in atOnces)
        {
            builder.Append("atOnce: " + pair.Key + " = " + pair.Value + "\n");
        }

        // The whole report goes to the console as one entry; with no levels or no spawn tiles only
        // the seven headings print.
        Debug.Log(builder.ToString());
    }
}
