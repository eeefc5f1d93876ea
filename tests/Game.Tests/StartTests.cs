using Xunit;

/// <summary>Job: start the game and reach the chapter map.</summary>
public class StartTests
{
	[Fact]
	public void TheGameStartsAndReachesTheChapterMap()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\nscreen\nquit\n");
		string screen = run.Screen();
		Assert.Contains("MapHUD", screen);
		Assert.Contains("MenuPanelDialog", screen);
		Assert.Contains("Map_1", screen);
		Assert.Contains("LevelNumber \"1\"", screen);
		Assert.True(run.SaveField("SaveLoadStats", "PlayedBefore").Boolean);
	}

	[Fact]
	public void ASecondStartFindsTheSaveTheFirstWrote()
	{
		PlayerRun first = new PlayerRun().Run("frames 300\nquit\n");
		long launched = first.SaveField("Player", "FirstLaunchDate").Int64;

		PlayerRun second = new PlayerRun(first.DataFolder).Run("frames 300\nquit\n");
		Assert.Equal(launched, second.SaveField("Player", "FirstLaunchDate").Int64);
	}
}
