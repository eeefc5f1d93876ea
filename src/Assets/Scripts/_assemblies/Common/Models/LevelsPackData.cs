/*
 * Data file holding a pack of levels; the list starts empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class LevelsPackData : DataFile
	{
		public List<LevelData> LevelsList;

		public LevelsPackData()
		{
			this.LevelsList = new List<LevelData>();
		}
	}
