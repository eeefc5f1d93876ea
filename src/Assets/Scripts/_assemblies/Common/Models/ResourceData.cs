/*
 * Serializable entry for a named resource file, its area range and its pooling.
 */
using System;

[Serializable]
	public class ResourceData
	{
		public string Name;
		public string FileName;
		public int FromArea;
		public int ToArea;
		public bool Pool;
		public int PoolCount;

		public ResourceData()
		{
		}

		/// <summary>
		/// Uses the name as the file name, sets the area range from 0 to 1000, and turns pooling
		/// off.
		/// </summary>
		public ResourceData(string name)
		{
			this.Name = name;
			this.FileName = name;
			this.FromArea = 0;
			this.ToArea = 1000;
			this.Pool = false;
			this.PoolCount = 0;
		}
	}
