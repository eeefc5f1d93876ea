/*
 * Data file of phrases, looked up by ID or by unique ID.
 */
using System;
using System.Collections.Generic;

[Serializable]
	public class PhrasesData : DataFile
	{
		public List<PhraseData> Phrases;
		public int NextId;

		public void Initialize()
		{
			this.Phrases = new List<PhraseData>();
		}

		public PhraseData GetPhraseFromID(int ID)
		{
			for (int i = 0; i < this.Phrases.Count; i++)
			{
				if (ID == this.Phrases[i].ID)
				{
					return this.Phrases[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike GetPhraseFromID, a miss returns the first phrase rather than null, and with an
		/// empty list Phrases[0] throws.
		/// </summary>
		public PhraseData GetPhraseFromUniqueID(long ID)
		{
			for (int i = 0; i < this.Phrases.Count; i++)
			{
				if (ID == this.Phrases[i].UniqueID)
				{
					return this.Phrases[i];
				}
			}
			return this.Phrases[0];
		}

		public void Print()
		{
		}
	}
