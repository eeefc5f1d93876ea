/*
 * Keeps running averages of win percentage and moves over all recorded automated plays of a level.
 */
using System;

[Serializable]
	public class AutoPlayLevelData
	{
		public int Ver;
		public int Plays;
		public float Percent;
		public float Moves;
		public int Score;

		public AutoPlayLevelData()
		{
		}

		public AutoPlayLevelData(int count, float per, float moves)
		{
			this.Plays = count;
			this.Percent = per;
			this.Moves = moves;
		}

		public void UpdateHistory(int count, float per, float moves)
		{
			// Averages are weighted by play counts and use the old Plays, which is why Plays is
			// raised last; 10 plays at 50 plus 5 at 80 give 60.
			this.Percent = (this.Percent * (float)this.Plays + per * (float)count) / (float)(this.Plays + count);
			this.Moves = (this.Moves * (float)this.Plays + moves * (float)count) / (float)(this.Plays + count);
			this.Plays += count;
		}
	}
