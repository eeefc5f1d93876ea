/*
 * Holds a private list of per-level automated play results.
 */
using System.Collections.Generic;

public class AutoPlaySession
	{
		private List<AutoPlayLevelResults> Results = new List<AutoPlayLevelResults>();
	}
