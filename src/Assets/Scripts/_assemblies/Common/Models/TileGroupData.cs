/*
 * Serializable group of indices with a type, source index, options, repeat count and fill limit.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class TileGroupData
	{
		public TileGroupType Type;
		public int FillLimit;
		public int SourceIndex;
		public List<int> Indices;
		public string Options;
		public int Repeat;

		public TileGroupData()
		{
		}

		/// <summary>
		/// Repeat defaults to -1 and fill to 1, and the indices list is kept by reference.
		/// </summary>
		public TileGroupData(int source, TileGroupType type, List<int> indices, int repeat = -1, int fill = 1)
		{
			this.SourceIndex = source;
			this.Type = type;
			this.Indices = indices;
			this.Repeat = repeat;
			this.FillLimit = fill;
		}
	}
