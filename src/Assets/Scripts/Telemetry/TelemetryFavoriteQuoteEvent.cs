/// <summary>
/// A quote was marked or unmarked as a favorite.
/// </summary>
[System.Serializable]
public class TelemetryFavoriteQuoteEvent : TelemetryEvent
{
	public long QuoteId;
	public string QuoteText;
	public bool Favorited;

	public TelemetryFavoriteQuoteEvent (long quoteId, bool favorited)
	{
		TelemetryCategory = TelemetryType.FavoriteQuote;
		QuoteId = quoteId;
		Favorited = favorited;

		PhraseData phrase = Game.Instance.Phrases.GetPhraseFromUniqueID(quoteId);
		QuoteText = phrase != null ? phrase.Full : string.Empty;
	}
}
