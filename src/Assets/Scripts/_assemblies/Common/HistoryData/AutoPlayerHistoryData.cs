/*
 * Data file mapping string keys to per-level automated play averages.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class AutoPlayerHistoryData : DataFile
	{
		public Dictionary<string, AutoPlayLevelData> Data = new Dictionary<string, AutoPlayLevelData>();
	}
