using System;
using System.Collections.Generic;
using UnityEngine;

public static class LevelDificultyUtil
{
    /// <summary>
    /// Cache of difficulty per level ID, filled by EvaluateDifficulty.
    /// </summary>
    private static Dictionary<long, DifficultyData> Difficulties = new Dictionary<long, DifficultyData>();

    public static void EvaluateAllDifficulties()
    {
        // Rebuilt from scratch over mainline levels only; any other level must be added by ID.
        Difficulties.Clear();
        for (int i=0; i<Game.Instance.LevelsList.Count; i++)
        {
            Difficulties[Game.Instance.LevelsList[i].ID] = 
                EvaluateDifficulty(Game.Instance.LevelsList[i]);
        }
    }

    /// <summary>
    /// Evaluates a level's difficulty by ID given levels must be loaded.
    /// This is slow, so you should only use this if you are cheating and 
    /// loading levels outside of the mainline level list.
    /// </summary>
    /// <param name="level"></param>
    public static DifficultyData EvaluateDifficulty(long level)
    {
        LevelData data = Game.Instance.GetLevelDataByID( level );

        // An unknown ID returns null and caches nothing.
        if (data == null)
        {
            return null;
        }

        return EvaluateDifficulty(data);
    }
    
    /// <summary>
    /// Evaluates a level's difficulty by LevelData Object.  For ideal results,
    /// do this when the LevelData is not spun up for gameplay.  Adds to list on 
    /// game options and returns some basic calculations.
    /// </summary>
    /// <param name="level"></param>
    public static DifficultyData EvaluateDifficulty(LevelData level)
    {
        if (!Difficulties.ContainsKey(level.ID))
        {
            Difficulties.Add(level.ID, null);
        }

        // Always recomputes and overwrites any cached entry.
        DifficultyData output = new DifficultyData(level);
        Difficulties[level.ID] = output;
        return output;
    }

    /// <summary>
    /// Gets the difficulty data for a level from the cached information.  
    /// If this isn't there, the Json may not be formatted correctly or it may
    /// not be loaded.
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static DifficultyData GetDifficulty(long id)
    {
        // Returns null instead of evaluating when the level has no cached entry.
        if (!Difficulties.ContainsKey(id))
        {
            return null;
        }
        return Difficulties[id];
    }
    
}

public class DifficultyData
{
        public DifficultyData(LevelData level)
        {
        }
}
