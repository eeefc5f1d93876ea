using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: collect the quote's letters and solve the quote. Level 1 (1001) sets "Love^is kind." and is "phrase only": the
/// solve button is open from the start. Its fixed board holds the letters I and D side by side in row 4 (the swap of
/// its third and fourth tiles lines up three reds with them) and K.
/// </summary>
public class QuoteTests
{
	// From a fresh install: the map's first tap slides to level 1, the second opens its pre-game dialog; play, skip the
	// tutorial.
	private const string ToLevel1 = "frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n"
		+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\nclick Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 30\n";
	private const string MatchID = "swipe 254 352 320 352\nframes 300\n";
	// The solve button's touch area lies over its upper half.
	private const string OpenSolve = "tap 320 755\nframes 100\n";
	private const string Letters = "UI/SolveHUD/Content/LettersParent/";

	[Fact]
	public void MatchedLettersFillTheQuoteAndTheRightPicksInTheSolvePanelWinTheLevel()
	{
		StringBuilder picks = new StringBuilder();
		foreach (char c in "LOVESK")
		{
			picks.Append("click " + Letters + "Letter" + c + "ButtonModule\nframes 60\n");
		}
		// A look at the solve panel and back to the board, the match, the panel again and the picks.
		PlayerRun run = new PlayerRun().Run(ToLevel1 + "screen\n" + OpenSolve + "screen\nclick UI/SolveHUD/ExitButton\nframes 100\nscreen\n"
			+ MatchID + "screen\n" + OpenSolve + "screen\n" + picks + "screen\nclick " + Letters + "LetterNButtonModule\nframes 60\nscreen\n"
			+ "quit\n");

		string start = run.Screen(0);
		// Ten hidden letters and the period, which the quote always shows.
		Assert.Equal("__________.", Quote(start));
		Assert.Contains("Letter \"I\"", start);
		Assert.Contains("Letter \"D\"", start);

		string peek = run.Screen(1);
		Assert.Contains("SolveHUD", peek);
		Assert.DoesNotContain("GameHUD", peek);
		// A letter has no mark until it is collected or picked.
		Assert.Null(Guess(peek, 'I'));
		string back = run.Screen(2);
		Assert.DoesNotContain("SolveHUD", back);
		Assert.Contains("GameHUD", back);

		// The match collects I and D: both i's of the quote and its d show; the board's letters are gone.
		string matched = run.Screen(3);
		// Letters show in the quote's case: "i" twice, "d" once.
		Assert.Equal("____i__i_d.", Quote(matched));
		// The match was the only move of the run.
		Assert.Contains("MovesRemaining \"19\"", matched);
		Assert.DoesNotContain("Letter \"I\"", matched);
		Assert.DoesNotContain("Letter \"D\"", matched);

		string solving = run.Screen(4);
		Assert.Equal("GuessState_right", Guess(solving, 'I'));
		Assert.Equal("GuessState_right", Guess(solving, 'D'));
		Assert.Null(Guess(solving, 'L'));

		// Each right pick is placed in the quote; the last one wins.
		string picked = run.Screen(5);
		// Every letter but n is placed, and the panel stays open until the last one.
		Assert.Equal("Loveiski_d.", Quote(picked));
		Assert.Equal("GuessState_right", Guess(picked, 'K'));
		Assert.Contains("SolveHUD", picked);

		string won = run.Screen(6);
		Assert.Equal("Loveiskind.", Quote(won));
		Assert.DoesNotContain("SolveHUD", won);
		Assert.DoesNotContain("GameHUD", won);
		// The win's sequence has begun: the moves left turn into bonus moves.
		Assert.Contains("MovesBonusDialog", won);
		// No wrong pick was made, so the field is absent.
		Assert.Null(run.SaveField("Player", "FailedSolveBefore"));
	}

	[Fact]
	public void AWrongPickFailsTheSolveTheFirstFailOnceExplainsThenTheNextOffersAContinueForGems()
	{
		// A and B are not in "Love is kind."; L is.
		PlayerRun run = new PlayerRun().Run(ToLevel1 + OpenSolve + "click " + Letters + "LetterAButtonModule\nframes 100\nscreen\n"
			+ "click UI/FirstSolveFailDialog/Content/Panel/Continue\nframes 100\nclick " + Letters + "LetterLButtonModule\nframes 60\nscreen\n"
			+ "click " + Letters + "LetterBButtonModule\nframes 100\nscreen\nquit\n");

		string first = run.Screen(0);
		Assert.Contains("FirstSolveFailDialog", first);
		Assert.Contains("TitleText \"NO LETTER 'A'\"", first);
		Assert.Equal("GuessState_wrong", Guess(first, 'A'));
		Assert.Equal("__________.", Quote(first));

		// Continue goes back to solving: a right pick is still placed.
		string again = run.Screen(1);
		Assert.DoesNotContain("FirstSolveFailDialog", again);
		Assert.Equal("L_________.", Quote(again));

		// The second wrong pick offers to keep solving for Globals.SolveContinueCost gems.
		string second = run.Screen(2);
		Assert.DoesNotContain("FirstSolveFailDialog", second);
		Assert.Contains("LevelContinueDialog", second);
		Assert.Contains("AorAnText \"There is not a\"", second);
		Assert.Contains("FailLetter \"B\"", second);
		Assert.Contains("ContinueCost \"25\"", second);
		Assert.Contains("\"KEEP SOLVING\"", second);
		Assert.True(run.SaveField("Player", "FailedSolveBefore").Boolean);
	}

	/// <summary>The quote's letters in order (spaces and line breaks left out), each shown letter as it shows, a hidden
	/// one as '_'.</summary>
	private static string Quote(string screen)
	{
		StringBuilder quote = new StringBuilder();
		// \1 plus two spaces accepts only the Letter line that is the node's own child; without
		// one the letter counts as hidden.
		foreach (System.Text.RegularExpressions.Match m in Regex.Matches(screen, "\n( +)Letter_(.) @\\(-?\\d+,-?\\d+\\)\n(\\1  Letter \"(.)\")?"))
		{
			quote.Append(m.Groups[3].Success ? m.Groups[4].Value : "_");
		}
		return quote.ToString();
	}

	/// <summary>The right-or-wrong mark of a letter of the solve panel, or null when it has none.</summary>
	private static string Guess(string screen, char letter)
	{
		System.Text.RegularExpressions.Match m = Regex.Match(screen, "\n( +)Letter" + letter + "ButtonModule [^\n]*\n\\1  Letter \"" + letter + "\"[^\n]*\n(\\1  RightOrWrong \\[(\\w+)\\])?");
		// A missing button fails the test, unlike a button with no mark.
		Assert.True(m.Success, "no button for " + letter);
		return m.Groups[2].Success ? m.Groups[3].Value : null;
	}
}
