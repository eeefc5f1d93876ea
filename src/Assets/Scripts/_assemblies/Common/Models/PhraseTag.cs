using System;

/// <summary>
/// A tag on a quote (PhraseData.Tags); it reads as its text.
/// </summary>
[Serializable]
	public class PhraseTag
	{
		public string Tag;

		public override string ToString()
		{
			return Tag;
		}
	}
