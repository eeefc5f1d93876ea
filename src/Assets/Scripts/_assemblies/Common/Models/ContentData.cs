/*
 * Data file holding pack groups and event packs; when the lists were not deserialized, Initialize
 * must run before lookups.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class ContentData : DataFile
	{
		public List<PackGroupData> PackGroups;
		public List<EventPackData> EventPacks;
		public int NextEventPackID;
		public int NextPackGroupID;

		public void Initialize()
		{
			this.PackGroups = new List<PackGroupData>();
			this.EventPacks = new List<EventPackData>();
		}

		/// <summary>
		/// Scans the list and returns the first group with this ID, or null when none matches.
		/// </summary>
		public PackGroupData GetPackGroupFromID(int ID)
		{
			for (int i = 0; i < this.PackGroups.Count; i++)
			{
				if (this.PackGroups[i].PackGroupID == ID)
				{
					return this.PackGroups[i];
				}
			}
			return null;
		}
	}
