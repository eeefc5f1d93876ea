/*
 * Stores spawner columns as bits of one int, with the column number used as the index passed to
 * BitUtil.
 */
using System;

[Serializable]
	public class NewSpawnerData
	{
		public int Spawners;

		public NewSpawnerData()
		{
			this.Spawners = 511;
		}

		public void SetColumn(int col, bool on)
		{
			BitUtil.SetBits(col, on, ref this.Spawners);
		}

		public bool IsSpawnerAt(int col)
		{
			return BitUtil.ReadBitsAsBool(col, this.Spawners);
		}
	}
