/*
 * Serializable event entry: start and end times, pack, reward and level IDs.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class EventData
	{
		public DateTime StartTime;
		public DateTime EndTime;
		public string DLCName;
		public int EventID;
		public int PackID;
		public int Reward;
		public List<long> Levels;
	}
