using Xunit;

/// <summary>Job: browse the map and its chapters, and open a level's pre-game screen.</summary>
public class MapTests
{
	// The map is read through its own camera: the marker in focus stands at the screen's centre, the next ones 226
	// pixels apart to the right. A fresh install rests on chapter 1's intro marker, with level 1 next to it.
	private const string Centre = "tap 320 568\n";
	private const string Chapters = "click UI/MapHUD/BottomContent/Chapters\nframes 60\n";
	private const string SecondChapter = "click UI/ChapterNavigationDialog/Scroll/ScrollContent/ChapterThumb/Content/Background\nframes 300\n";
	private const string DragLeft = "swipe 600 568 40 568\nframes 60\n";

	[Fact]
	public void ADragMovesTheMapATapOnALevelOpensItsPreGameAndTheChapterPickerGoesToTheSecondChapter()
	{
		PlayerRun run = new PlayerRun().Run("frames 600\nscreen\nswipe 400 568 200 568\nframes 60\nscreen\n" + Centre + "frames 100\nscreen\n"
			+ "click UI/PreGameDialog/MainContainer/Close\nframes 60\n" + Chapters + "screen\n" + SecondChapter + "screen\nquit\n");

		Assert.Contains("LevelNumber \"1\" @(546,596)", run.Screen(0));
		Assert.Contains("PlayerMarker @(546,", run.Screen(0));		// the player stands above the level to play
		// the drag moved the map by about a marker and the release snapped level 1 to the centre
		Assert.Contains("LevelNumber \"1\" @(320,568)", run.Screen(1));

		string preGame = run.Screen(2);
		Assert.Contains("PreGameDialog", preGame);
		Assert.Contains("Title \"LEVEL 1\"", preGame);

		string picker = run.Screen(3);
		Assert.Contains("ChapterNavigationDialog", picker);
		Assert.Contains("Background [Chapter1Thumb] (button)", picker);
		Assert.Contains("Stars \"0/18\"", picker);

		string second = run.Screen(4);
		Assert.Contains("AreaName \"Map_2\"", second);
		Assert.Contains("  Map_2 @", second);
		Assert.Contains("LevelNumber \"7\"", second);
		Assert.DoesNotContain("LevelNumber \"1\"", second);
		Assert.DoesNotContain("ChapterNavigationDialog", second);
	}

	[Fact]
	public void ALockedLevelOnlySlidesIntoFocusAndThePortalsLeadToTheNextAndPreviousChapter()
	{
		// level 2 is locked on a fresh install; three drags reach chapter 1's end portal, whose chapter 2 map opens on
		// its start portal, which leads back
		PlayerRun run = new PlayerRun().Run("frames 600\ntap 772 623\nframes 150\nscreen\n" + DragLeft + DragLeft + DragLeft
			+ Centre + "frames 300\nscreen\n" + Centre + "frames 300\nscreen\nquit\n");

		string locked = run.Screen(0);
		Assert.Contains("LevelNumber \"2\" @(320,568)", locked);
		Assert.DoesNotContain("PreGameDialog", locked);
		Assert.Contains("Cannot select Level Marker: 1002 - it is locked", run.Log);

		Assert.Contains("AreaName \"Map_2\"", run.Screen(1));
		string back = run.Screen(2);
		Assert.Contains("AreaName \"Map_1\"", back);
		Assert.Contains("LevelNumber \"1\"", back);
	}

	/// <summary>The menu's map lists the chapters; a tap on one goes there once its first slice has its theme (the debug menu's Unlock All Levels).</summary>
	[Fact]
	public void TheMenusMapGoesToAChapterOnlyOnceItIsReached()
	{
		const string SecondSegment = "click UI/MenuPanelDialog/Content/Handle\nframes 60\nclick UI/MenuPanelDialog/Content/ModulePanel/MP_MapModule/ScrollView/ScrollContent/MAP_ChapterSegment[1]/GoToChapter\nframes 600\nscreen\n";
		PlayerRun run = new PlayerRun().Run("frames 600\n" + SecondSegment + "click UI/MenuPanelDialog/Content/Handle\nframes 60\n"
			+ "fingers 5 100 600\nframes 30\nclick DebugMainMenu/MainPanel/Buttons/Slot7\nframes 200\n" + SecondSegment + "quit\n");

		Assert.Contains("LevelRange \"LEVELS 7-12\"", run.Screen(0));
		Assert.DoesNotContain("Map_2", run.Screen(0));
		Assert.Contains("AreaName \"Map_2\"", run.Screen(1));
	}

	[Fact]
	public void UnlockLevelsBeatsTheLevelsUpToTheLastWhosePreGameOpensAndTheChapterCardCountsTheirStars()
	{
		// the HUD's debug UnlockLevels scores every level but the last and moves to its chapter; the rate prompt comes
		// before the pre-game dialog; the last chapter's end portal leads to the chapter still to come
		PlayerRun run = new PlayerRun().Run("frames 600\nclick UI/MapHUD/Debug/UnlockLevels\nframes 400\nscreen\n" + Chapters + "screen\n"
			+ "click UI/ChapterNavigationDialog/Buttons/Close\nframes 60\n" + Centre + "frames 100\nclick UI/RateAppDialog/Contents/AskLater\nframes 100\nscreen\n"
			+ "click UI/PreGameDialog/MainContainer/Close\nframes 100\ntap 546 555\nframes 150\nscreen\nquit\n");

		string unlocked = run.Screen(0);
		Assert.Contains("AreaName \"Map_2\"", unlocked);
		Assert.Contains("LevelNumber \"12\" @(320,568)", unlocked);
		Assert.DoesNotContain("Lock [LevelMarker_Lock]", unlocked);
		Assert.True(run.SaveField("1011_Results", "Score").Integer > 0);
		Assert.Null(run.SaveField("1012_Results", "Score"));

		int stars = 0;
		for (int level = 1007; level <= 1011; level++)
		{
			stars += run.SaveField(level + "_Results", "Stars").Integer;
		}
		Assert.True(stars > 0);
		Assert.Contains("Stars \"" + stars + "/18\"", run.Screen(1));

		Assert.Contains("Title \"LEVEL 12\"", run.Screen(2));
		Assert.Contains("MessageText \"More Levels Coming Soon!\"", run.Screen(3));
	}
}
