/*
 * Groups packs in a dictionary keyed by string; Initialize replaces it with an empty one.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class PackGroupData
	{
		public int PackGroupID;
		public Dictionary<string, PackData> Packs;
		public int PackLength;
		public string DevName;

		public void Initialize()
		{
			this.Packs = new Dictionary<string, PackData>();
		}
	}
