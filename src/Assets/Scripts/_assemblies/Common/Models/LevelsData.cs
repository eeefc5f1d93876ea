/*
 * Data file of all levels, areas and the level sequence, convertible from NewLevelsData.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class LevelsData : DataFile
	{
		public List<LevelData> LevelsList;
		public List<AreaData> AreasList;
		public List<long> LevelSequence;
		public int LastAreaIndex;

		public LevelsData()
		{
		}

		/// <summary>
		/// Levels are converted one by one, while the areas and the sequence are shared by
		/// reference with data.
		/// </summary>
		public LevelsData(NewLevelsData data)
		{
			this.AreasList = data.AreasList;
			this.LevelSequence = data.LevelSequence;
			this.LastAreaIndex = data.LastAreaIndex;
			this.LevelsList = new List<LevelData>();
			for (int i = 0; i < data.LevelsList.Count; i++)
			{
				this.LevelsList.Add(new LevelData(data.LevelsList[i]));
			}
		}

		/// <summary>
		/// Creates empty area and sequence lists; LevelsList keeps its current value.
		/// </summary>
		public void Initialize()
		{
			this.AreasList = new List<AreaData>();
			this.LevelSequence = new List<long>();
		}

		public void Print()
		{
			// Logs one level name per line under a header and needs LevelsList to be non-null.
			string text = "----------------LEVELS DATA-----------------\n";
			for (int i = 0; i < this.LevelsList.Count; i++)
			{
				text = text + this.LevelsList[i].Name + "\n";
			}
			Logger.Log(text, 1, LogTag.Default);
		}
	}
