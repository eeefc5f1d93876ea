/*
 * Records one player swap and the game time at which it was made.
 */
using System;

[Serializable]
	public class MoveData
	{
		public float GameTime;
		public PlayerMoveData Player;
		public float MoveValue;

		public MoveData()
		{
		}

		public MoveData(Move m)
		{
			// The time comes from Game.Instance when the object is built, not when the move is
			// later stored.
			this.GameTime = Game.Instance.GameTime;
			this.Player = new PlayerMoveData();
			this.Player.SourceIndex = m.SelectedIndex;
			this.Player.SwapIndex = m.TargetIndex;
			this.MoveValue = 0f;
		}
	}
