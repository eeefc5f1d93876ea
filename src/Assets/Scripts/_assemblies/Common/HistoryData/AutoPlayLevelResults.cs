/*
 * Groups the automated play results for one level ID and version.
 */
using System.Collections.Generic;

public class AutoPlayLevelResults
	{
		public long LevelID;
		public int LevelVersion;
		public List<AutoPlayResults> Plays;
	}
