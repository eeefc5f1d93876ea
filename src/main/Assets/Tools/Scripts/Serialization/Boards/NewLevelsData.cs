using System;
using System.Collections.Generic;

/// <summary>
/// Levels Data Model for the game.
/// </summary>
[Serializable]
public class NewLevelsData : DataFile
{
	// Can't use the Levels List now that I've packed the data classes, this list only has
	// a subset of the original data class though not any info that is needed in game, but
	// any conversion method may want to reference the original.
	public List<NewLevelData> LevelsList;
	
	public List<AreaData> AreasList;
	
	public List<long> LevelSequence;

    public int LastAreaIndex;

    public NewLevelsData()
		:base()
	{
	}

    /// <summary>
    /// AreasList and LevelSequence are shared with the source. Only the levels are converted into
    /// new objects.
    /// </summary>
    public NewLevelsData(LevelsData data)
    {
        AreasList = data.AreasList;
        LevelSequence = data.LevelSequence;
        LastAreaIndex = data.LastAreaIndex;

        LevelsList = new List<NewLevelData>();

        for(int i = 0; i < data.LevelsList.Count; i++)
        {
            LevelsList.Add(new NewLevelData(data.LevelsList[i]));
        }
    }

	/// <summary>
	/// LevelsList must already exist, and the parameterless constructor leaves it null.
	/// </summary>
	public void ConvertAndAddLevels(List<LevelData> levels)
	{
		for(int i = 0; i < levels.Count; i++)
		{
			LevelsList.Add(new NewLevelData(levels[i]));
		}
	}

	public void Print()
	{
		string lData = "----------------LEVELS DATA-----------------\n";
		for(int i = 0; i < LevelsList.Count; i++)
		{
			lData += LevelsList[i].Name + "\n";
		}
		Logger.Log( lData, Logger.AlertType.Normal );
	}
}
