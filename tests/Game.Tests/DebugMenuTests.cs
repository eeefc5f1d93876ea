using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job: the debug menu (a five-finger touch) and the log console (a four-finger touch).</summary>
public class DebugMenuTests
{
	private const string OpenMenu = "fingers 5 100 600\nframes 30\n";
	private const string Slot = "click DebugMainMenu/MainPanel/Buttons/Slot";
	private const string ToggleLog = "fingers 4 100 600\nframes 30\n";

	[Fact]
	public void FiveFingersOpenTheDebugMenuWhoseActionsFillTheInventoryUnlockTheMapAndClearTheSave()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenMenu + "screen\n"
			// on the map: 5 Infinite Lives, 9 Empty/Fill Boosters, 7 Unlock All Levels, 10 Toggle Tutorials (logs a warning)
			+ Slot + "5\n" + Slot + "9\n" + Slot + "7\nframes 200\n" + Slot + "10\nframes 10\nscreen\n"
			// the log console shows the run's log; with warnings switched off it drops them; four fingers close it
			+ ToggleLog + "screen\nclick LogDialog/Content/Settings/ImageWarn\nframes 10\nscreen\n" + ToggleLog + "screen\nquit\n");

		string menu = run.Screen(0);
		Assert.Contains("DebugMainMenu", menu);
		Assert.Contains("Label \"Unlock All Levels\"", menu);
		Assert.DoesNotContain("Label \"Fill Moves\"", menu);		// a level's action, not offered on the map
		// The unlock has not run yet, so the lock still shows.
		Assert.Contains("Lock [LevelMarker_Lock]", menu);

		string done = run.Screen(1);
		Assert.Contains("Output \"Boosters are now FILLED\"", done);
		// Minutes and seconds, each from 00 to 59.
		Assert.Matches(new Regex("Timer \"[0-5][0-9]:[0-5][0-9]\""), done);		// infinite lives count down
		Assert.Contains("Star1 [LevelMarker_Star]", done);
		Assert.DoesNotContain("Lock [LevelMarker_Lock]", done);

		Assert.Contains("Log1 \"Tutorials are now Disabled.\"", run.Screen(2));
		Assert.Contains("LogDialog", run.Screen(3));
		// With warnings switched off, the console drops the warning Toggle Tutorials logged.
		Assert.DoesNotContain("Tutorials are now Disabled.", run.Screen(3));
		Assert.DoesNotContain("LogDialog", run.Screen(4));

		foreach (string booster in new[] { "PowerUpBreak", "PowerUpGuess", "PowerUpSwap", "PowerUpDrag", "PowerUpStar" })
		{
			// Fill gives each of the five boosters 5.
			Assert.Equal(5, run.Held(booster));
		}

		// Clear Save Data (2): the next start is a fresh install's
		new PlayerRun(run.DataFolder).Run("frames 600\n" + OpenMenu + Slot + "2\nframes 60\nquit\n");
		File.Delete(Path.Combine(run.DataFolder, "GameServer.json"));		// else the server's account, if it got the unlocked scores, gives them back
		string fresh = new PlayerRun(run.DataFolder).Run("frames 600\nscreen\nquit\n").Screen();
		Assert.Contains("AreaName \"Map_1\"", fresh);
		Assert.Contains("Lock [LevelMarker_Lock]", fresh);
		Assert.Contains("Timer \"FULL\"", fresh);
	}

	[Fact]
	public void InALevelFiveFingersOpenTheMenuWithTheLevelsActions()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\ntap 546 596\nframes 120\nclick PreGameDialog/MainContainer/ButtonPlay\nframes 600\n"
			+ OpenMenu + "screen\n" + Slot + "2\nframes 60\nscreen\nquit\n");

		string menu = run.Screen(0);
		Assert.Contains("GameInfoHUD", menu);
		Assert.Contains("Label \"Tile Editor\"", menu);
		Assert.Contains("Label \"Fill Moves\"", menu);
		Assert.Contains("Label \"Re Shuffle Board\"", menu);
		Assert.Contains("InGameTileEditorDialog", run.Screen(1));
	}

	[Fact]
	public void TheLevelJumpStartsTheChosenLevel()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\n" + OpenMenu + "click DebugMainMenu/MainPanel/LevelSelect/Levels\nframes 60\n"
			+ "click DebugLevelsUI/LevelsPanel/DebugLevelsButton[3]/Row\nframes 400\nscreen\nquit\n");

		string level = run.Screen();
		Assert.Contains("GameHUD", level);
		// Button 3 is 1004, whose 25 moves the autoplayer tests count against.
		Assert.Contains("MovesRemaining \"25\"", level);
	}

	[Fact]
	public void CompleteCurrentLevelCompletesTheLevelPlayedOrOnTheMapTheLevelThePlayerStandsOn()
	{
		// Level 1 given up: at its fail dialog (the level stopped) the menu completes the level played; back on the map the
		// player stands at level 2, which the menu completes there (the menu shows Complete Current Level only there).
		const string Complete = "click DebugMainMenu/MainPanel/LevelSelect/CompleteCurrentLevel\nframes 30\nclick DebugMainMenu/ExitButton\nframes 60\n";
		PlayerRun run = new PlayerRun().Run(FailTests.ToLevel + FailTests.Sweeps(2) + "frames 300\nclick UI/LevelContinueDialog/Panel/GiveUpButton\nframes 200\n"
			+ OpenMenu + Complete + "click UI/LevelFailDialog/Content/Map\nframes 600\nscreen\n" + OpenMenu + Complete + "frames 300\nscreen\nquit\n");

		string map = run.Screen(0);
		Assert.Contains("Star3 [LevelMarker_Star]", CompleteTests.Marker(map, "1"));
		Assert.DoesNotContain("Star1 [", CompleteTests.Marker(map, "2"));
		Assert.DoesNotContain("Lock [", CompleteTests.Marker(map, "2"));
		Assert.Contains("Lock [", CompleteTests.Marker(map, "3"));
		Assert.Contains("Star3 [LevelMarker_Star]", CompleteTests.Marker(run.Screen(1), "2"));
		Assert.Contains("SliceCompleteDialog", run.Screen(1));		// level 2 ends the first slice
		// Completing the level from the menu saves a score between 100000 and 300000.
		Assert.InRange(run.SaveField("1002_Results", "Score").Integer, 100000, 300000);
	}

	[Fact]
	public void ResetAchievementsStartsTheirProgressAgainFromNothing()
	{
		// Level 1 won reports its solved quote's achievement; won again it is complete and not reported again, unless the
		// menu's Reset Achievements (12 on the map) came between.
		PlayerRun run = new PlayerRun().Run(CompleteTests.WinLevel1 + "frames 1300\nclick UI/LevelCompleteDialog/Content/ButtonsContainer/Replay\nframes 300\n"
			+ OpenMenu + Slot + "12\nframes 30\nclick DebugMainMenu/ExitButton\nframes 60\n" + CompleteTests.PlayAndSolve + "frames 300\nquit\n");

		// Reported twice: on the first win, and on the win after the reset.
		Assert.Equal(2, PlayerRun.Count(run.Log, "[GooglePlayGames] achievement YOUR_SOLVE_ACHIEVEMENT_ID 100%"));
	}
}
