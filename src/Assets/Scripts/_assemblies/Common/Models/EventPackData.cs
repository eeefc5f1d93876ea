/*
 * Event pack with its content and level progress points; Initialize builds both, including the
 * content's phrase list.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class EventPackData
	{
		public List<ProgressPoint> Levels;
		public PackData Content;
		public int PackLength;

		public void Initialize()
		{
			this.Content = new PackData();
			this.Content.Initialize();
			this.Levels = new List<ProgressPoint>();
		}
	}
