using System.IO;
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
		// The first start already marks the game as played before.
		Assert.True(run.SaveField("SaveLoadStats", "PlayedBefore").Boolean);
	}

	[Fact]
	public void ASecondStartFindsTheSaveTheFirstWrote()
	{
		PlayerRun first = new PlayerRun().Run("frames 300\nquit\n");
		// The first start writes the launch date; the second start must leave it as it found it.
		long launched = first.SaveField("Player", "FirstLaunchDate").Int64;

		PlayerRun second = new PlayerRun(first.DataFolder).Run("frames 300\nquit\n");
		Assert.Equal(launched, second.SaveField("Player", "FirstLaunchDate").Int64);
	}

	/// <summary>A save cut short (the app ended mid-write) is read as no save: the start reaches the map and saves anew.</summary>
	[Fact]
	public void AStartAfterTheSaveWasCutShortReachesTheMap()
	{
		PlayerRun first = new PlayerRun().Run("frames 300\nquit\n");
		using (FileStream save = File.OpenWrite(Path.Combine(first.DataFolder, "GameSave", "Save01.rbd")))
		{
			// Three bytes keep the file in place but leave it too short to read as a save.
			save.SetLength(3);
		}

		PlayerRun second = new PlayerRun(first.DataFolder).Run("frames 600\nscreen\nquit\n");
		Assert.Contains("MapHUD", second.Screen());
		// The cut save must be read as no save, not half-read.
		Assert.DoesNotContain("NullReferenceException", second.Log);
		Assert.True(second.SaveField("SaveLoadStats", "PlayedBefore").Boolean);
	}
}
