/*
 * Serializable record of one play of a level: its moves, drops, propagations, boosts and results.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class PlayData
	{
		public long levelID;
		public int Version;
		public List<MoveData> Moves;
		public List<DropData> Drops;
		public List<PropogateData> Propogates;
		public List<BoostsData> Boosts;
		public PlayResultsData Results;
	}
