using System.Collections.Generic;

/// <summary>
/// A quote was shared: the platform, the quote, the level and theme it belongs to, and the player's share count.
/// </summary>
[System.Serializable]
public class TelemetryShareQuoteEvent : TelemetryEvent
{
	public SocialPlatform Platform;
	public string SocialActivity;
	public string Source;
	public long QuoteID;
	public string QuoteText;
	public long LevelID;
	public string LevelName;
	public string ThemeName;
	public int TotalShareCount;

	public TelemetryShareQuoteEvent (PhraseData phraseData, SocialPlatform platform, string socialActivity, string source)
	{
		TelemetryCategory = TelemetryType.ShareQuote;
		Platform = platform;
		SocialActivity = socialActivity;
		Source = source;
		QuoteID = phraseData.UniqueID;
		QuoteText = phraseData.Full;
		ThemeName = Game.Instance.Progress.GetQuoteTheme(QuoteID).ToString();
		TotalShareCount = SaveUtils.GetTotalShareCount();

		// The level whose quote this is
		LevelID = -1;
		LevelName = string.Empty;
		List<LevelData> levels = Game.Instance.LevelsList;
		for ( int i = 0; i < levels.Count; i++ )
		{
			if ( Game.Instance.Progress.GetLevelPhrase(levels[i].ID) == QuoteID )
			{
				LevelID = levels[i].ID;
				LevelName = levels[i].Name;
				break;
			}
		}
	}
}
