/*
 * Source and swap indices of one player move.
 */
using System;

[Serializable]
	public class PlayerMoveData
	{
		public int SourceIndex;
		public int SwapIndex;
	}
