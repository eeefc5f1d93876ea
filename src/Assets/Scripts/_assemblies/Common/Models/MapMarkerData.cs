/*
 * Serializable map marker with its type, pack placement, completion, stars, theme, lock state and
 * mode.
 */
using System;

[Serializable]
	public class MapMarkerData
	{
		public long Id;
		public MapMarkerType Type;
		public int Group;
		public int Pack;
		public bool Complete;
		public bool Goal;
		public int Stars;
		public LifeFocusType Theme;
		public bool Locked;
		public LevelModeType Mode;

		/// <summary>
		/// Defaults to Id -1 and Type Level, and all other fields keep their defaults.
		/// </summary>
		public MapMarkerData()
		{
			this.Id = -1L;
			this.Type = MapMarkerType.Level;
		}

		public MapMarkerData(long id, MapMarkerType type)
		{
			this.Id = id;
			this.Type = type;
			this.Group = 0;
			this.Pack = 0;
		}

		public MapMarkerData(long id, MapMarkerType type, int group, int pack)
		{
			this.Id = id;
			this.Type = type;
			this.Group = group;
			this.Pack = pack;
		}
	}
