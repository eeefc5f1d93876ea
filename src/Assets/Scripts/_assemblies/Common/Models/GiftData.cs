using System;
using System.Collections.Generic;

[Serializable]
	public class GiftData
	{
		public int Id;
		public string Message;
		public List<StoreItem> Rewards;
	}
