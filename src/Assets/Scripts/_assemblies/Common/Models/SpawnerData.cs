/*
 * Serializable on or off flag for the spawner in one column.
 */
using System;

[Serializable]
	public class SpawnerData
	{
		public int Column;
		public bool Active;

		public SpawnerData()
		{
		}

		public SpawnerData(int col, bool active)
		{
			this.Column = col;
			this.Active = active;
		}
	}
