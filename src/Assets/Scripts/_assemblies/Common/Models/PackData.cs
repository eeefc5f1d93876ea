/*
 * Serializable content pack with theme, texts and phrase IDs; Initialize creates an empty phrase
 * ID list.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class PackData
	{
		public int PackID;
		public LifeFocusType Theme;
		public string SubTheme;
		public string Title;
		public string Message;
		public List<long> PhraseIDs;

		public void Initialize()
		{
			this.PhraseIDs = new List<long>();
		}
	}
