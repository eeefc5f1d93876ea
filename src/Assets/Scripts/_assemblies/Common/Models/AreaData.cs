/*
 * Serializable description of one map area and its level count.
 */
using System;

[Serializable]
	public class AreaData
	{
		public string Map;
		public string Environment;
		public string Name;
		public long Id;
		public int LevelCount;
		public string HexRingColor;
	}
