/*
 * Serializable holder of private lists of indices, tile types and letters.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class CascadeData
	{
		private List<int> Indices;
		private List<GameTileType> Tiles;
		private List<LetterType> Letters;
	}
