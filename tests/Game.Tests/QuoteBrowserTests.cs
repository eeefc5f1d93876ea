using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: the quote browser (journal): the quotes of the levels completed as cards, filtered by theme or favourites, a
/// quote marked favourite, and a quote shared. The map's debug UnlockLevels beats levels 1..11 (1001..1011), whose
/// slices give them quotes 1..11 (levels 1 and 2: quotes 1 and 2, of the Relationships theme); the cards come from the
/// quote card bundle (quotecard_sm_N small, quotecard_md_N in the detail view). Shares go to the NativeShare stand-in,
/// which logs them ("[NativeShare] shared ...").
/// </summary>
public class QuoteBrowserTests
{
	private const string QB = "UI/QuoteBrowserDialog/";
	private const string Thumbs = QB + "VertScrollRect/VertScrollContent/";
	/// <summary>
	/// 300 frames let the journal open before the screen is read.
	/// </summary>
	private const string Journal = "click UI/MapHUD/BottomContent/JournalRect/Journal\nframes 300\n";
	private const string Unlock = "click UI/MapHUD/Debug/UnlockLevels\nframes 400\n";

	[Fact]
	public void TheJournalListsTheQuotesWonFiltersThemKeepsAFavouriteAndSharesOne()
	{
		// the theme filter: Relationships (the filters' second, after All)
		const string Relationships = "click " + QB + "Header/Filter\nframes 100\nclick " + QB + "FiltersArea/QB_FilterDialog[1]/Base\nframes 200\n";
		// Cards list the newest first, so under Relationships QB_ThumbnailModule[1] is quote 1,
		// and under Favorites the unindexed first module is quote 1 too. QB_ShareModule[1] is the
		// second share icon, Twitter.
		PlayerRun run = new PlayerRun().Run("frames 600\n" + Journal + "screen\n" + Relationships + "screen\nclick " + QB + "Header/Exit\nframes 100\n"
			+ Unlock + Journal + "screen\n" + Relationships + "screen\n"
			// quote 1 (level 1, the second card) marked favourite, then only the favourites
			+ "click " + Thumbs + "QB_ThumbnailModule[1]/Favorite\nframes 60\nclick " + QB + "Header/Favorites\nframes 200\nscreen\n"
			// its card opens the detail view; shared to Twitter
			+ "click " + Thumbs + "QB_ThumbnailModule/Card\nframes 200\nscreen\n"
			+ "click " + QB + "DetailUI/PerLevelUI/ShareArea/QB_ShareModule[1]/Icon\nframes 30\nquit\n");

		// No level completed: the journal opens empty, and so does a theme, each with its icon.
		string empty = run.Screen(0);
		Assert.Contains("NoResultsIcon [Icon_AllQuotes]", empty);
		Assert.Contains("NoResultsText \"NO QUOTES YET\"", empty);
		Assert.DoesNotContain("QB_ThumbnailModule", empty);
		Assert.Contains("NoResultsIcon [Icon_Relationships]", run.Screen(1));
		Assert.Contains("NoResultsText \"NO QUOTES YET\"", run.Screen(1));
		// The empty journal must open without a null reference in the log.
		Assert.DoesNotContain("NullReferenceException", run.Log);

		// Eleven levels completed: their quotes, the last won first, each with its theme.
		Assert.Equal(Enumerable.Range(1, 11).Reverse().ToArray(), Cards(run.Screen(2), "sm"));
		Assert.Contains("InfoLevelNumber \"GRATITUDE\"", Thumb(run.Screen(2), 11));
		Assert.Contains("InfoLevelNumber \"RELATIONSHIPS\"", Thumb(run.Screen(2), 1));
		Assert.DoesNotContain("NO QUOTES YET", run.Screen(2));

		string relationships = run.Screen(3);
		Assert.Equal(new[] { 2, 1 }, Cards(relationships, "sm"));
		Assert.Contains("FilterText \"RELATIONSHIPS\"", relationships);
		Assert.Contains("EmptyHeart [QB_HeartEmpty]", Thumb(relationships, 1));

		string favourites = run.Screen(4);
		Assert.Equal(new[] { 1 }, Cards(favourites, "sm"));
		Assert.Contains("FilledHeart [QB_HeartFilled]", Thumb(favourites, 1));
		Assert.Contains("FavoritesOn [QB_FavoritesOn]", favourites);
		Assert.True(run.SaveField("Quote_1", "Favorite").Boolean);
		// Only the marked quote gets a Favorite field; quote 2 has none.
		Assert.Null(run.SaveField("Quote_2", "Favorite"));

		string detail = run.Screen(5);
		Assert.Equal(new[] { 1 }, Cards(detail, "md"));
		Assert.Contains("DetailLevelNumberText \"RELATIONSHIPS\"", detail);
		Assert.Contains("DetailFilledHeart [QB_HeartFilled]", detail);
		Assert.Contains("Icon [ShareIcon_Twitter] (button)", detail);

		// The share: quote 1's card, to the app asked for, with the tuning's message; counted in the save.
		Assert.Matches(new Regex(@"\[NativeShare\] shared to Twitter http://[^ ]+/QuoteCard_1\.jpg: \S"), run.Log);
		Assert.Equal(1, run.SaveField("Social", "TotalShareCount").Integer);

		// The next start keeps the favourite (after the day's gifts, explained at the day's first start with a level won).
		PlayerRun next = new PlayerRun(run.DataFolder).Run("frames 900\nclick UI/RetentionTutorialDialog/Contents/Close\nframes 30\nclick UI/MenuPanelDialog/Content/Handle\nframes 60\n" + Journal + "click " + QB + "Header/Favorites\nframes 200\nscreen\nquit\n");
		Assert.Equal(new[] { 1 }, Cards(next.Screen(), "sm"));
		Assert.Contains("FilledHeart [QB_HeartFilled]", Thumb(next.Screen(), 1));
	}

	[Fact]
	public void TheMapQuoteOfACompletedLevelOpensTheJournalOnThatQuoteAndTheBackKeyClosesIt()
	{
		// After UnlockLevels the map rests on level 12 (not won: its quote is not complete, a tap on it does nothing);
		// a drag back to level 11 shows its complete quote, whose tap opens the journal's detail view on quote 11.
		PlayerRun run = new PlayerRun().Run("frames 600\n" + Unlock + "tap 320 400\nframes 300\nscreen\n"
			+ "swipe 200 568 400 568\nframes 200\ntap 320 400\nframes 300\nscreen\nkey Escape\nframes 100\nscreen\nquit\n");

		Assert.DoesNotContain("QuoteBrowserDialog", run.Screen(0));

		string detail = run.Screen(1);
		// Level 11 now stands at the map's centre.
		Assert.Contains("LevelNumber \"11\" @(320,568)", detail);
		Assert.Equal(11, Cards(detail, "md").First());
		Assert.Contains("DetailLevelNumberText \"GRATITUDE\"", detail);
		Assert.Contains("DetailEmptyHeart [QB_HeartEmpty]", detail);
		Assert.DoesNotContain("QB_ThumbnailModule", detail);

		// Back closes the journal only (no quit prompt from the map behind it).
		string back = run.Screen(2);
		Assert.DoesNotContain("QuoteBrowserDialog", back);
		// No quit prompt, so the Escape went to the journal only.
		Assert.DoesNotContain("GenericChoiceDialog", back);
		Assert.Contains("MapHUD", back);
	}

	/// <summary>The quote ids of the cards shown, in order (size "sm" in the grid, "md" in the detail view).</summary>
	private static int[] Cards(string screen, string size)
	{
		return Regex.Matches(screen, @"CardImg \[quotecard_" + size + @"_(\d+)\]").Cast<System.Text.RegularExpressions.Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
	}

	/// <summary>The screen lines of the grid card of a quote.</summary>
	private static string Thumb(string screen, int quote)
	{
		// Text before the first module becomes block 0, which holds no card; Single throws if the
		// quote's card shows not at all or twice.
		string[] blocks = screen.Split(new[] { "QB_ThumbnailModule @" }, StringSplitOptions.None);
		return blocks.Single(b => b.Contains("[quotecard_sm_" + quote + "]"));
	}
}
