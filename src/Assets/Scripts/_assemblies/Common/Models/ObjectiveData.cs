/*
 * Serializable level objective: its type, the tile to collect, the amount, and whether it counts
 * as a win condition; Collect defaults to None.
 */
using System;

[Serializable]
	public class ObjectiveData
	{
		public ObjectiveType Type;
		public GameTileType Collect;
		public bool WinCondition;
		public int Amount;

		public ObjectiveData()
		{
		}

		public ObjectiveData(bool win, ObjectiveType type, int amount, GameTileType collect = GameTileType.None)
		{
			this.WinCondition = win;
			this.Type = type;
			this.Amount = amount;
			this.Collect = collect;
		}
	}
