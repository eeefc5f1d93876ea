using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Job: the tutorials (TutorialsData). FirstMatch runs on level 1 (1001): tiles 28-31 (row 4, columns 0-3) lit, only
/// tile 30 may be touched (swapped with 31), an alert; after the swap and the board settling a second alert that a
/// touch ends. BreakBooster runs on level 2 (1002): a reward of three Break boosters, then alerts that end on the
/// booster's use and on its end. A finished or skipped tutorial is saved (StaticSaveData, TutorialViews) and not shown
/// again.
/// </summary>
public class TutorialTests
{
	private const string ToLevel1 = "frames 600\ntap 320 568\nframes 100\ntap 320 568\nframes 100\n"
		+ "click UI/PreGameDialog/MainContainer/ButtonPlay\nframes 300\n";
	// Tiles (1,4) red and (1,5) green: swapped, they line up three reds in column 5 - a match outside the lit tiles.
	private const string SwapOutside = "swipe 386 551 453 551\n";
	private const string ShownSwap = "swipe 254 352 320 352\n";

	[Fact]
	public void TheFirstLevelsTutorialGatesTheBoardToTheShownSwapEndsAndIsNotShownAgain()
	{
		// The 300 frames after the shown swap let the board settle so the second alert comes up.
		// The tap at 320 800 is the touch that ends it.
		PlayerRun run = new PlayerRun().Run(ToLevel1 + "screen\n" + SwapOutside + "frames 100\nscreen\n"
			+ ShownSwap + "frames 300\nscreen\ntap 320 800\nframes 100\nscreen\nquit\n");

		string shown = run.Screen(0);
		Assert.Contains("MessageText \"Swap the two lit tiles to line up three reds.\"", shown);
		Assert.Contains("TilePointer", shown);
		Assert.Contains("BoardDarken", shown);
		Assert.Contains("SkipText \"SKIP\"", shown);
		Assert.DoesNotContain("GameHUD", shown);

		string gated = run.Screen(1);
		// The count is still 20 because the gated board refused the swap outside the lit tiles, so
		// no move was spent and the two tiles stay where they were.
		Assert.Contains("MovesRemaining \"20\"", gated);
		Assert.Equal("Red_Normal", TileAt(gated, 386, 551));
		Assert.Equal("Green_Normal", TileAt(gated, 453, 551));

		string swapped = run.Screen(2);
		// The count goes from 20 to 19: the shown swap cost one move.
		Assert.Contains("MovesRemaining \"19\"", swapped);
		Assert.DoesNotContain("TilePointer", swapped);
		Assert.Contains("MessageText \"Matches collect the letters of the quote. Fill in the quote to win!\"", swapped);
		Assert.Contains("ButtonText \"OK\"", swapped);

		string ended = run.Screen(3);
		Assert.DoesNotContain("TutorialAlert", ended);
		Assert.DoesNotContain("TutorialSkipDialog", ended);
		Assert.Contains("GameHUD", ended);
		Assert.Equal(1, Used(run, 1));

		// The next start on the same save: no tutorial, and the swap it refused now plays.
		PlayerRun again = new PlayerRun(run.DataFolder).Run(ToLevel1 + "screen\n" + SwapOutside + "frames 200\nscreen\nquit\n");
		Assert.DoesNotContain("TutorialAlert", again.Screen(0));
		Assert.DoesNotContain("TutorialSkipDialog", again.Screen(0));
		// Without the tutorial, the same outside swap now spends a move, taking the count from 20
		// to 19.
		Assert.Contains("MovesRemaining \"19\"", again.Screen(1));
	}

	[Fact]
	public void SkipEndsTheWholeTutorialFreesTheBoardAndCountsItAsUsed()
	{
		// Skip is clicked before any screen is taken, while the first alert is still up.
		PlayerRun run = new PlayerRun().Run(ToLevel1 + "click Tutorials/UICanvas/TutorialSkipDialog/Content/Skip\nframes 60\nscreen\n"
			+ SwapOutside + "frames 300\nscreen\nquit\n");

		string skipped = run.Screen(0);
		Assert.DoesNotContain("TutorialAlert", skipped);
		Assert.DoesNotContain("TutorialSkipDialog", skipped);
		Assert.DoesNotContain("TilePointer", skipped);
		Assert.Contains("GameHUD", skipped);

		// The swap outside the lit tiles plays, and the chain's later link (on the board settling) does not come up.
		string played = run.Screen(1);
		Assert.Contains("MovesRemaining \"19\"", played);
		Assert.DoesNotContain("TutorialAlert", played);
		// A skipped tutorial is saved as one run, the same as a finished one.
		Assert.Equal(1, Used(run, 1));
	}

	[Fact]
	public void TheBoosterTutorialGivesTheBoostersThenFollowsTheirUseFromAlertToAlert()
	{
		// Level 2 (1002) started from the debug menu's level list.
		PlayerRun run = new PlayerRun().Run("frames 600\nfingers 5 100 600\nframes 30\n"
			+ "click DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\nclick DebugLevelsUI/LevelsPanel/DebugLevelsButton[1]/Row\n"
			+ "frames 150\nscreen\nframes 150\nscreen\n"
			+ "click UI/GameHUD/BotPanel/PowerBreak\nframes 30\nscreen\ntap 320 418\nframes 100\nscreen\nquit\n");

		string reward = run.Screen(0);
		Assert.Contains("RewardText \"Break Tile Booster\"", reward);
		Assert.Contains("MultiplierColor \"x3\"", reward);
		// The reward gives three Break boosters.
		Assert.Contains("PowerBreakLeft \"3\"", reward);

		// The reward dialog leaves (and takes the tutorial canvas down with it) before the next alert comes up.
		string use = run.Screen(1);
		Assert.DoesNotContain("RewardAlertDialog", use);
		Assert.Contains("MessageText \"Tap the Break Tile booster.\"", use);
		Assert.Contains("SkipText \"SKIP\"", use);

		// The next alert follows straight on in the same dialog, with its own text.
		Assert.Contains("MessageText \"Now tap a tile to break it.\"", run.Screen(2));

		// This screen is taken after tapping a tile with the booster.
		string ended = run.Screen(3);
		Assert.DoesNotContain("TutorialAlert", ended);
		Assert.DoesNotContain("TutorialSkipDialog", ended);
		// A booster used while a tutorial is active costs nothing (BasePowerUp.Complete).
		Assert.Contains("PowerBreakLeft \"3\"", ended);
		Assert.Equal(1, Used(run, 2));
	}

	/// <summary>The tile sprite of the game tile at a screen point.</summary>
	private static string TileAt(string screen, int x, int y)
	{
		// The sprite name sits two lines below the GameTile node, under its Control child. The
		// point must match exactly, or the result is null and the Assert.Equal fails. For example,
		// (386,551) reads "Red_Normal" from "Tile [Red_Normal]".
		System.Text.RegularExpressions.Match m = Regex.Match(screen, @"\n    GameTile @\(" + x + "," + y + @"\)\n      Control @\(-?\d+,-?\d+\)\n        Tile \[(\w+)\]");
		return m.Success ? m.Groups[1].Value : null;
	}

	/// <summary>How many times the tutorial of that GUID has run, from the static save the run left.</summary>
	private static int Used(PlayerRun run, int guid)
	{
		run.SaveField("TutorialViews", "x");
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord("TutorialViews", false);
		// No TutorialViews record means no tutorial has run yet, so the count is 0.
		return record == null ? 0 : record.GetSaveLoadField("Tutorial_" + guid, true).Integer;
	}
}
