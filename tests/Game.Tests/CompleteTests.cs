using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: level complete: the quote card, the score and stars, back to the map with the level done and the next one
/// open, the saved best result, and the reveal of a completed slice (its reward, the pie, the next theme). Level 1
/// (1001) is won by picking the letters of its quote "Love^is kind." in the solve panel, open from the start; with its
/// twenty moves left for the bonus it scores far above its third star (2500).
/// </summary>
public class CompleteTests
{
	private const string Letters = "UI/SolveHUD/Content/LettersParent/";
	// From the pre-game dialog of level 1: play (the first time its tutorial is skipped), open the solve panel and
	// pick the quote's letters; the last pick wins.
	internal static readonly string PlayAndSolve = "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n"
		+ "click Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\ntap 320 755\nframes 100\n"
		+ string.Concat("LOVEISKND".Select(c => "click " + Letters + "Letter" + c + "ButtonModule\nframes 60\n"));
	// A fresh install rests on the chapter's intro marker: the first tap slides to level 1, the second opens it.
	internal static readonly string WinLevel1 = "frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n" + PlayAndSolve;
	private const string ToMap = "click UI/LevelCompleteDialog/Content/ButtonsContainer/Map\nframes 600\n";

	[Fact]
	public void AWinShowsTheQuoteCardScoreAndStarsThenTheMapWithTheLevelDoneAndTheNextOpenAndKeepsTheBestResult()
	{
		// Runs against the game server, whose account must receive the score at the end of the
		// test.
		PlayerRun.WithServer(delegate
		{
			PlayerRun run = new PlayerRun().Run(WinLevel1 + "screen\nframes 1300\nscreen\n" + ToMap + "screen\nquit\n");

			// The win's sequence: the moves left become bonus, then the quote card and the result.
			Assert.Contains("MovesBonusDialog", run.Screen(0));
			Assert.DoesNotContain("LevelCompleteDialog", run.Screen(0));
			string complete = run.Screen(1);
			Assert.Contains("QuoteImage [QuoteCard_LG_1]", complete);
			Assert.Contains("Level \"LEVEL 1\"", complete);
			int score = Score(complete);
			// Above 2500, the third star's threshold, thanks to the bonus from the twenty moves
			// left.
			Assert.InRange(score, 2501, 99999);
			Assert.Equal(3, Regex.Matches(complete, @"Star\d \[LevelComplete_Star\]").Count);

			// Back on the map, which lands on the level won: it is done with its stars, the player stands at the next,
			// open, level.
			string map = run.Screen(2);
			Assert.Contains("LevelNumber \"1\" @(320,568)", map);
			Assert.DoesNotContain("LevelCompleteDialog", map);
			Assert.DoesNotContain("LevelQuoteCardDialog", map);
			Assert.Contains("MapHUD", map);
			Assert.Contains("MenuPanelDialog", map);
			Assert.Equal(3, Regex.Matches(Marker(map, "1"), @"Star\d \[LevelMarker_Star\]").Count);
			Assert.DoesNotContain("Lock [", Marker(map, "2"));
			Assert.Contains("Lock [", Marker(map, "3"));
			// The player marker stands at the same x as level 2's marker.
			Assert.Contains("PlayerMarker @(" + X(Marker(map, "2")) + ",", map);

			Assert.Equal(score, run.SaveField("1001_Results", "Score").Integer);
			Assert.Equal(3, run.SaveField("1001_Results", "Stars").Integer);
			Assert.True(run.SaveField("1001_Results", "AlreadyBeat").Boolean);
			Assert.Equal(score, GameServer.Server.Accounts.Values.Single().LevelScores["1"]);

			// A better score than any win of level 1 stands in the save: the next run shows it with the stars won
			// above, and winning again (lower) keeps it. (The day's first start with a level won opens the day's gift
			// in the menu panel: taken, the panel closed.)
			run.EditSave(delegate { SaveUtils.SaveLevelResults(1001, 99999, 0); });
			run = new PlayerRun(run.DataFolder).Run("frames 900\nclick UI/RetentionTutorialDialog/Contents/Close\nframes 30\n"
				+ "click UI/MenuPanelDialog/Content/ModulePanel/MP_RetentionModule/MainButton\nframes 60\n"
				+ "click UI/MenuPanelDialog/Content/Handle\nframes 60\ntap 94 540\nframes 150\ntap 320 568\nframes 100\nscreen\n"
				+ PlayAndSolve + "frames 1300\nscreen\n" + ToMap + "quit\n");
			string preGame = run.Screen(0);
			Assert.Contains("Title \"LEVEL 1\"", preGame);
			// The pre-game dialog shows the score with a thousands separator.
			Assert.Contains("TextScore \"99,999\"", preGame);
			Assert.Equal(3, Regex.Matches(preGame, @"Star\d \[PreGame_Star\]").Count);
			Assert.Contains("Level \"LEVEL 1\"", run.Screen(1));
			// A lower score does not replace the best saved score, and the stars stay at 3.
			Assert.True(Score(run.Screen(1)) < 99999);
			Assert.Equal(99999, run.SaveField("1001_Results", "Score").Integer);
			Assert.Equal(3, run.SaveField("1001_Results", "Stars").Integer);
		});
	}

	[Fact]
	public void ReplayOpensTheLevelAgainWithItsResultAndNextGoesOnToTheNextLevel()
	{
		PlayerRun run = new PlayerRun().Run(WinLevel1 + "frames 1300\nscreen\nclick UI/LevelCompleteDialog/Content/ButtonsContainer/Replay\nframes 300\nscreen\n"
			+ PlayAndSolve + "frames 1300\nclick UI/LevelCompleteDialog/Content/ButtonsContainer/Next\nframes 300\n"
			+ "click UI/RateAppDialog/Contents/AskLater\nframes 100\nscreen\nquit\n");

		int score = Score(run.Screen(0));
		string replay = run.Screen(1);
		Assert.DoesNotContain("LevelCompleteDialog", replay);
		Assert.Contains("Title \"LEVEL 1\"", replay);
		// "n0" with invariant culture matches the dialog's format, for example 12345 gives
		// "12,345".
		Assert.Contains("TextScore \"" + score.ToString("n0", System.Globalization.CultureInfo.InvariantCulture) + "\"", replay);

		// Next: back on the map, it slides on to level 2 and opens it (after the rating prompt of a three-star win).
		string next = run.Screen(2);
		Assert.DoesNotContain("LevelCompleteDialog", next);
		Assert.Contains("Title \"LEVEL 2\"", next);
		Assert.Contains("LevelNumber \"2\" @(320,568)", next);
	}

	[Fact]
	public void WinningTheSlicesLastLevelRevealsItsRewardAndThePieThenThePickedThemeOpensTheNextSlice()
	{
		// The first slice holds levels 1 and 2; level 2 is won already.
		PlayerRun run = new PlayerRun().Run("frames 300\nquit\n");
		// Marks level 2 as won with 1000 points and 3 stars, so winning level 1 completes the
		// slice.
		run.EditSave(delegate { SaveUtils.SaveLevelResults(1002, 1000, 3); });
		run = new PlayerRun(run.DataFolder).Run(WinLevel1 + "frames 1300\n" + ToMap + "screen\n"
			// the goal marker (the next slice's start, right of level 2): slide to it, select it
			+ "tap 772 609\nframes 150\ntap 320 568\nframes 110\nscreen\nframes 340\nscreen\n"
			+ "click UI/ThemeSelectionDialog/Content/Container3/ThemeSelectModule/Rect/Envelope\nframes 400\nscreen\n"
			+ "tap 320 568\nframes 300\nscreen\nquit\n");

		string map = run.Screen(0);
		Assert.Contains("Glow [ProgressMarker_Glow] @(772,", map);
		Assert.Contains("PlayerMarker @(772,", map);
		Assert.Contains("Lock [", Marker(map, "3"));

		// The reveal: the slice's banner, and its reward (the reward track's second: a Sunflower) flies to the drawer.
		string reward = run.Screen(1);
		Assert.Contains("Title \"RELATIONSHIPS\"", reward);
		Assert.Contains("CollectRewardDialog", reward);
		Assert.Contains("Reward [Booster_SunFlower]", reward);
		Assert.DoesNotContain("MapHUD", reward);
		Assert.Contains("Title \"CHOOSE YOUR NEXT FOCUS\"", run.Screen(2));

		// Picked: the goal marker became the slice's intro marker, the next goal marker stands, level 3 is open.
		string picked = run.Screen(3);
		Assert.DoesNotContain("SliceCompleteDialog", picked);
		Assert.DoesNotContain("ThemeSelectionDialog", picked);
		Assert.Contains("Title \"GROWTH\" @(320,568)", picked);
		Assert.Contains("Glow [ProgressMarker_Glow] @(998,501)", picked);
		Assert.DoesNotContain("Lock [", Marker(picked, "3"));
		// selecting the intro marker ends the reveal: the HUD is back and the map goes on to level 3
		string after = run.Screen(4);
		Assert.Contains("MapHUD", after);
		Assert.Contains("LevelNumber \"3\" @(320,568)", after);

		// Container3's envelope stores the Nature theme for the slice.
		Assert.Equal((int)LifeFocusType.Nature, run.SaveField("Slice_00_1", "Theme").Integer);
		SaveLoadManager.SaveLoadRecord player = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("Player", false);
		// The slice's reward raises the player's PGBomb field to 1.
		Assert.Equal(1, player.GetSaveLoadField(RCRID.PGBomb.ToString(), false).Integer);
	}

	/// <summary>The score on the level complete dialog.</summary>
	private static int Score(string screen)
	{
		// The pattern matches only a line named exactly Score, not ScoreDisplay or TextScore;
		// "12,345" is read as 12345.
		System.Text.RegularExpressions.Match m = Regex.Match(screen, "\n *Score \"([\\d,]+)\"");
		Assert.True(m.Success, screen);
		return int.Parse(m.Groups[1].Value.Replace(",", ""));
	}

	/// <summary>The lines of a level marker of the map (the marker with that number).</summary>
	internal static string Marker(string screen, string number)
	{
		// Takes the marker's indent, skips deeper lines lazily up to its LevelNumber four spaces
		// deeper, then keeps only the following lines at least that deep.
		System.Text.RegularExpressions.Match m = Regex.Match(screen, "\n( +)LevelMarkerNew [^\n]*\n(\\1  [^\n]*\n)*?\\1    LevelNumber \"" + number + "\"[^\n]*\n(\\1    [^\n]*\n)*");
		Assert.True(m.Success, "no marker " + number);
		return m.Value;
	}

	/// <summary>The screen x of the first object in the lines.</summary>
	private static string X(string lines)
	{
		// Gives "" when no object is in the lines.
		return Regex.Match(lines, "@\\((-?\\d+),").Groups[1].Value;
	}
}
