/*
 * Data file of materials, sprites and objects, each a dictionary of resource entries by string
 * key; Initialize replaces all three with empty dictionaries.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class ResourcesData : DataFile
	{
		public Dictionary<string, ResourceData> mMaterials;
		public Dictionary<string, ResourceData> mSprites;
		public Dictionary<string, ResourceData> mObjects;

		public void Initialize()
		{
			this.mMaterials = new Dictionary<string, ResourceData>();
			this.mSprites = new Dictionary<string, ResourceData>();
			this.mObjects = new Dictionary<string, ResourceData>();
		}
	}
