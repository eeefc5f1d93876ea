/*
 * Serializable phrase with full text, source, tags, unique ID, display text, link and info type.
 * The four-argument constructor sets only the ID and the texts, and Initialize does nothing.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class PhraseData
	{
		public string Phrase;
		public string Full;
		public string Source;
		public int ID;
		public List<PhraseTag> Tags;
		public long UniqueID;
		public string DisplayText;
		public string DestinationURL;
		public MoreInfoType Type;

		public PhraseData()
		{
		}

		public PhraseData(int id, string phrase, string full, string source)
		{
			this.Phrase = phrase;
			this.ID = id;
			this.Full = full;
			this.Source = source;
		}

		public void Initialize()
		{
		}
	}
