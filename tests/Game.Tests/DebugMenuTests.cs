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
		Assert.Contains("Lock [LevelMarker_Lock]", menu);

		string done = run.Screen(1);
		Assert.Contains("Output \"Boosters are now FILLED\"", done);
		Assert.Matches(new Regex("Timer \"[0-5][0-9]:[0-5][0-9]\""), done);		// infinite lives count down
		Assert.Contains("Star1 [LevelMarker_Star]", done);
		Assert.DoesNotContain("Lock [LevelMarker_Lock]", done);

		Assert.Contains("Log1 \"Tutorials are now Disabled.\"", run.Screen(2));
		Assert.Contains("LogDialog", run.Screen(3));
		Assert.DoesNotContain("Tutorials are now Disabled.", run.Screen(3));
		Assert.DoesNotContain("LogDialog", run.Screen(4));

		foreach (string booster in new[] { "PowerUpBreak", "PowerUpGuess", "PowerUpSwap", "PowerUpDrag", "PowerUpStar" })
		{
			Assert.Equal(5, run.Held(booster));
		}

		// Clear Save Data (2): the next start is a fresh install's
		new PlayerRun(run.DataFolder).Run("frames 600\n" + OpenMenu + Slot + "2\nframes 60\nquit\n");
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
		Assert.Contains("MovesRemaining \"25\"", level);
	}
}
