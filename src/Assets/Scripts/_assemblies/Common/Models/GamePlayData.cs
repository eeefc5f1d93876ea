/*
 * Serializable gameplay settings for a level: tuning for letter spawns and color letter drops,
 * move and time limits, mode and fill limit.
 */
using System;

[Serializable]
	public class GamePlayData
	{
		public bool LetterSpawnActive;
		public int LetterSpawnMaxTotal;
		public int LetterSpawnMaxAtOnce;
		public int LetterSpawnUseableChance;
		public int LetterSpawnWildChance;
		public int LetterSpawnLifeSpan;
		public int LetterSpawnNetTileInterval;
		public int LetterSpawnGrossTileInterval;
		public int LetterSpawnNetMovesInterval;
		public int LetterSpawnGrossMovesInterval;
		public int ColorLetterMaxAtOnce;
		public bool ColorLetterDrop;
		public int ColorLetterNetTileInterval;
		public int ColorLetterGrossTileInterval;
		public int ColorLetterNetMovesInterval;
		public int ColorLetterGrossMovesInterval;
		public int ColorLetterUseableChance;
		public int ColorLetterLifeSpan;
		public int Moves;
		public int Seconds;
		public GamePlayMode Mode;
		public int FillLimit;

		/// <summary>
		/// LevelData uses this when a level has no gameplay data, so every count is zero, both
		/// flags are false and Mode has its default value.
		/// </summary>
		public GamePlayData()
		{
		}

		/// <summary>
		/// Copies each value one for one from the source; nothing is checked or derived, so
		/// settings pass through exactly as given.
		/// </summary>
		public GamePlayData(NewGamePlayData data)
		{
			this.LetterSpawnActive = data.LetterSpawnActive;
			this.LetterSpawnMaxTotal = data.LetterSpawnMaxTotal;
			this.LetterSpawnMaxAtOnce = data.LetterSpawnMaxAtOnce;
			this.LetterSpawnUseableChance = data.LetterSpawnUseableChance;
			this.LetterSpawnWildChance = data.LetterSpawnWildChance;
			this.LetterSpawnLifeSpan = data.LetterSpawnLifeSpan;
			this.LetterSpawnNetTileInterval = data.LetterSpawnNetTileInterval;
			this.LetterSpawnGrossTileInterval = data.LetterSpawnGrossTileInterval;
			this.LetterSpawnNetMovesInterval = data.LetterSpawnNetMovesInterval;
			this.LetterSpawnGrossMovesInterval = data.LetterSpawnGrossMovesInterval;
			this.ColorLetterMaxAtOnce = data.ColorLetterMaxAtOnce;
			this.ColorLetterDrop = data.ColorLetterDrop;
			this.ColorLetterNetTileInterval = data.ColorLetterNetTileInterval;
			this.ColorLetterGrossTileInterval = data.ColorLetterGrossTileInterval;
			this.ColorLetterNetMovesInterval = data.ColorLetterNetMovesInterval;
			this.ColorLetterGrossMovesInterval = data.ColorLetterGrossMovesInterval;
			this.ColorLetterUseableChance = data.ColorLetterUseableChance;
			this.ColorLetterLifeSpan = data.ColorLetterLifeSpan;
			this.Moves = data.Moves;
			this.Seconds = data.Seconds;
			this.Mode = data.Mode;
			this.FillLimit = data.FillLimit;
		}
	}
