/*
 * Data file listing events together with the next ID counter.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class EventsData : DataFile
	{
		public List<EventData> Events;
		public int NextID;
	}
